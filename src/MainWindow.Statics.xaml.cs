/*
 * Holds the main window's shared static values: decimal separator strings and characters read from
 * the current culture, zero-value format strings built from them, single model and view-model
 * instances, tooltip texts for too-small and too-large inputs, brushes and font weights for text
 * box states, and an enum of key-mapping modes. All of it is set up once, when the class's static
 * fields are first touched, so the current culture and the application resources must already be
 * in place by then.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using LoopCalc.Models;
using LoopCalc.Views;
using LoopCalc.ViewModels;
using System.Xml.Linq;
using Newtonsoft.Json;
using System.Resources;

namespace LoopCalc
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        public static readonly string OS_DECIMAL_SEPARATOR_STR = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        /// <summary>
        /// Holds whichever of "." and "," the culture does not use. A culture with "," gives "."
        /// here, and a culture with "." gives ",".
        /// </summary>
        public static readonly string OTHER_DECIMAL_SEPARATOR_STR = (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".") ? "," : ".";
        /// <summary>
        /// Takes only the first character of each separator string.
        /// </summary>
        public static readonly char OS_DECIMAL_SEPARATOR_CH = OS_DECIMAL_SEPARATOR_STR[0];
        public static readonly char OTHER_DECIMAL_SEPARATOR_CH = OTHER_DECIMAL_SEPARATOR_STR[0];
        public static readonly string ZERO_INT_FORMAT = "0";
        /// <summary>
        /// Built from the culture's separator. With "," this gives "0,0" here and "0,00" on the
        /// next line; with "." it gives "0.0" and "0.00".
        /// </summary>
        public static readonly string ZERO_DOUBLE_FORMAT = "0" + OS_DECIMAL_SEPARATOR_STR + "0";
        public static readonly string ZERO_CROSS_FORMAT = "0" + OS_DECIMAL_SEPARATOR_STR + "00";
        /// <summary>
        /// These are static readonly, so every MainWindow instance shares one of each, created
        /// during static initialization.
        /// </summary>
        static readonly ModelHardware allDevices = new ModelHardware();
        static readonly ViewLineFull objViewLineFull = new ViewLineFull();
        static readonly ViewModelLoopCalc objViewModelLoopCalc = new ViewModelLoopCalc();
        static readonly ViewModelBattery objViewModelBattery = new ViewModelBattery();

        /// <summary>
        /// Each tooltip array has three entries. The two arrays are paired by position, so entry 1
        /// of this array goes with entry 1 of the max array. The numbers are joined into the text
        /// using the current culture, so under a "," culture the 2.5 in the max array shows as
        /// "2,5".
        /// </summary>
        public static string[] _displayTooltipsStringsMin_Inputs = new string[3]
        {
            System.Windows.Application.Current.Resources["tt_SmallVal"].ToString(),
            System.Windows.Application.Current.Resources["tt_SmallVal"].ToString() + " (" + 13d + " Ω/km)",
            System.Windows.Application.Current.Resources["tt_SmallVal"].ToString()
        };

        public static string[] _displayTooltipsStringsMax_Inputs = new string[3]
        {
            System.Windows.Application.Current.Resources["tt_BigVal"].ToString() + " (" + 2.5 + " mm2)",
            System.Windows.Application.Current.Resources["tt_BigVal"].ToString(),
            System.Windows.Application.Current.Resources["tt_BigVal"].ToString() + " (" + ModelHardware.MAX_LOOPLEN_VALUE + " m)"
        };

        // colors for TextBoxes - Red font - Error - Pink colored background
        internal static readonly SolidColorBrush colorBkgOnFocus = new SolidColorBrush(Color.FromArgb(15, 255, 255, 0));
        internal static readonly SolidColorBrush colorBkgActTxtb = new SolidColorBrush(Color.FromArgb(255, 228, 249, 222));
        internal static readonly SolidColorBrush colorFrgActTxtb = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        internal static readonly SolidColorBrush colorBkgPassTxtb = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        internal static readonly SolidColorBrush colorBkgPassBorder = Brushes.Silver;
        internal static readonly SolidColorBrush colorFrgPassTxtb = new SolidColorBrush(Color.FromArgb(255, 172, 172, 172));
        internal static readonly SolidColorBrush colorFrgDefaultTT = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        internal static readonly SolidColorBrush colorBkgDefaultTT = new SolidColorBrush(Color.FromArgb(255, 152, 251, 152));
        internal static readonly SolidColorBrush colorFrgNonDefaultTT = new SolidColorBrush(Color.FromArgb(255, 0, 0, 255));
        internal static readonly SolidColorBrush colorBkgNonDefaultTT = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        /// <summary>
        /// Alpha 17 gives a light pink wash behind the red error text.
        /// </summary>
        internal static readonly SolidColorBrush colorBkgError = new SolidColorBrush(Color.FromArgb(17, 255, 0, 0));
        internal static readonly SolidColorBrush colorFrgError = Brushes.Red;
        internal static readonly SolidColorBrush colorStatusBattOK = Brushes.Green;
        internal static readonly SolidColorBrush colorStatusBattFAIL = Brushes.Red;
        internal static readonly FontWeight fontWeightThick = FontWeights.Bold;
        internal static readonly FontWeight fontWeightLight = FontWeights.Normal;

        /// <summary>
        /// The values match the Win32 MapVirtualKey translation modes: virtual key to scan code,
        /// scan code to virtual key, virtual key to character, and scan code to a virtual key that
        /// tells left and right keys apart.
        /// </summary>
        public enum MapType : uint
        {
            MAPVK_VK_TO_VSC = 0x00,
            MAPVK_VSC_TO_VK = 0x01,
            MAPVK_VK_TO_CHAR = 0x02,
            MAPVK_VSC_TO_VK_EX = 0x03,
        }
    }   // Eind van Public Partial Class MainWindow
}
