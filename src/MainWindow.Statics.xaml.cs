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
        /// <summary>
        /// Decimal separator of the current culture, read once when the type initializes; a culture
        /// change while the app runs is not picked up.
        /// </summary>
        public static readonly string OS_DECIMAL_SEPARATOR_STR = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        /// <summary>
        /// The separator not used by the OS culture, so input typed with either "." or "," can be
        /// recognised and swapped for the OS one.
        /// </summary>
        public static readonly string OTHER_DECIMAL_SEPARATOR_STR = (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".") ? "," : ".";
        public static readonly char OS_DECIMAL_SEPARATOR_CH = OS_DECIMAL_SEPARATOR_STR[0];
        public static readonly char OTHER_DECIMAL_SEPARATOR_CH = OTHER_DECIMAL_SEPARATOR_STR[0];
        public static readonly string ZERO_INT_FORMAT = "0";
        /// <summary>
        /// Built from the OS separator so a zero value shows the same way as parsed numbers, e.g.
        /// "0,0" under a comma culture.
        /// </summary>
        public static readonly string ZERO_DOUBLE_FORMAT = "0" + OS_DECIMAL_SEPARATOR_STR + "0";
        public static readonly string ZERO_CROSS_FORMAT = "0" + OS_DECIMAL_SEPARATOR_STR + "00";
        static readonly ModelHardware allDevices = new ModelHardware();
        static readonly ViewLineFull objViewLineFull = new ViewLineFull();
        static readonly ViewModelLoopCalc objViewModelLoopCalc = new ViewModelLoopCalc();
        static readonly ViewModelBattery objViewModelBattery = new ViewModelBattery();

        /// <summary>
        /// Evaluated once when the type initializes, so Application.Current and the tt_SmallVal
        /// resource must already exist; a missing key throws during type initialization.
        /// </summary>
        public static string[] _displayTooltipsStringsMin_Inputs = new string[3]
        {
            System.Windows.Application.Current.Resources["tt_SmallVal"].ToString(),
            System.Windows.Application.Current.Resources["tt_SmallVal"].ToString() + " (" + 13d + " Ω/km)",
            System.Windows.Application.Current.Resources["tt_SmallVal"].ToString()
        };

        /// <summary>
        /// The numbers appended here are shown as limits only; the checks that enforce them are
        /// elsewhere.
        /// </summary>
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
        internal static readonly SolidColorBrush colorBkgError = new SolidColorBrush(Color.FromArgb(17, 255, 0, 0));
        internal static readonly SolidColorBrush colorFrgError = Brushes.Red;
        internal static readonly SolidColorBrush colorStatusBattOK = Brushes.Green;
        internal static readonly SolidColorBrush colorStatusBattFAIL = Brushes.Red;
        internal static readonly FontWeight fontWeightThick = FontWeights.Bold;
        internal static readonly FontWeight fontWeightLight = FontWeights.Normal;

        /// <summary>
        /// Every value is held as a string (or string arrays) so the JSON file stores exactly what
        /// was typed, including the decimal separator; parsing happens after loading.
        /// </summary>
        public class UserData
        {
            public string Title { get; set; }
            public string Version { get; set; }
            public string Panel { get; set; }  //radiobutton panel 0,1,2 iRISx8, iRISx4, SIMPLEX
            public string[][] Det { get; set; }
            public string[][] Mod { get; set; }
            public string[][] Acc { get; set; }
            public string[][] Snd { get; set; }
            public string[] TT { get; set; }
            public string[] CS { get; set; }
            public string[] Rc { get; set; }
            public string[] LL { get; set; }
            public string[] Per { get; set; }
            public string[] Bat { get; set; }
            public string CapAh { get; set; }
            public string MaxWEA { get; set; }
            public string MaxDPW { get; set; }
            public string[][] DPW { get; set; }
        }

        public class JsonConfigFile
        {
            /// <summary>
            /// Reports only errors tied to a named member, then marks every error handled so one
            /// bad field does not abort the rest of the load.
            /// </summary>
            private static void OnError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args)
            {
                var currentError = args.ErrorContext.Member as string;
                if (currentError != null)
                    MessageBox.Show(currentError + "?");

                // Without this the serializer would rethrow and the whole file would fail to load.
                args.ErrorContext.Handled = true;
            }

            // Save JSON File
            public void Save(string filename, UserData userInputs)
            {
                // write JSON directly to a file  
                string json = JsonConvert.SerializeObject(userInputs);
                // UTF-8 is passed explicitly so the written file always has that encoding.
                File.WriteAllText(filename, json, Encoding.UTF8);
            }

            // Load JSON File
            public UserData Load(string filename)
            {
                // Unknown members in older or hand-edited files are ignored rather than raising
                // errors.
                JsonSerializerSettings jss = new JsonSerializerSettings() {
                    Error = OnError,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                // File read errors are not caught here and reach the caller.
                string json = File.ReadAllText(filename);
                // Returns null for an empty file or one holding just "null"; members missing from
                // the file stay null.
                UserData returnUserData = JsonConvert.DeserializeObject<UserData>(json, jss);
                return returnUserData;
            }

        }

        /// <summary>
        /// Values follow the MapVirtualKey map types from user32.
        /// </summary>
        public enum MapType : uint
        {
            MAPVK_VK_TO_VSC = 0x00,
            MAPVK_VSC_TO_VK = 0x01,
            MAPVK_VK_TO_CHAR = 0x02,
            MAPVK_VSC_TO_VK_EX = 0x03,
        }
    }   // Eind van Public Partial Class MainWindow


    /// <summary>
    /// Interaction logic for WindowSplashScreen.xaml
    /// </summary>
    public partial class SplashScreenWindow : Window
    {
        public SplashScreenWindow()
        {
            InitializeComponent();
        }
    }





    /// <summary>
    /// Interaction logic for child MULTI MONITOR windows
    /// </summary>
    public static class WindowHelpers
    {
        /// <summary>
        /// Tells EnumDisplaySettings to return the mode in use now, not a mode from the list.
        /// </summary>
        private const int ENUM_CURRENT_SETTINGS = -1;

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public static implicit operator Point(POINT point)
            {
                return new Point(point.X, point.Y);
            }
        }

        // Get cursor position
        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);

        // Get curent display settings
        [DllImport("user32.dll")]
        public static extern bool EnumDisplaySettings(
            string lpszDeviceName,
            int iModeNum,
            ref DEVMODE lpDevMode
        );

        public static string CurrentScreen(int mouseX, int mouseY)
        {
            return System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(mouseX, mouseY)).ToString();
        }

        public static string CurrentScreenName(int mouseX, int mouseY)
        {
            return System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(mouseX, mouseY)).DeviceName;
        }

        /// <summary>
        /// Takes the last character of the device name as a 1-based monitor number and returns it
        /// 0-based, e.g. "\\.\DISPLAY2" gives 1; a name that does not end in a character found in
        /// ModelHardware.Numbers gives 0. Only the last character is read, so a name ending in
        /// "DISPLAY12" gives 1.
        /// </summary>
        public static int CurrentScreenIndex(int mouseX, int mouseY)
        {
            int returnval = 0;
            string devname = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(mouseX, mouseY)).DeviceName;
            // Throws if the device name is empty.
            char numchar = devname[devname.Length - 1];

            if (!ModelHardware.Numbers.Contains(numchar)) returnval = 1;
            else returnval = numchar - '0';

            return returnval - 1;
        }

        // Get cursor position
        public static Point GetCursorPosition()
        {
            POINT lpPoint;
            // When the call fails the point is set to 0,0, so callers always get a position.
            if (!GetCursorPos(out lpPoint))
            {
                lpPoint.X = 0;
                lpPoint.Y = 0;
            }
            return lpPoint;
        }

        /// <summary>
        /// Returns the physical pixel size of the current mode; these can differ from the WPF or
        /// Forms bounds when display scaling is active.
        /// </summary>
        public static POINT ScreenRealRes(string deviceName)
        {
            POINT monitorRes = new POINT();

            DEVMODE dm = new DEVMODE();
            // dmSize must be set before the call so user32 knows how large the structure is.
            dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            //Enum display modes
            EnumDisplaySettings(deviceName, ENUM_CURRENT_SETTINGS, ref dm);

            monitorRes.X = dm.dmPelsWidth;
            monitorRes.Y = dm.dmPelsHeight;
            return monitorRes;
        }

        /// <summary>
        /// deviceIndex must be a valid index into Screen.AllScreens, otherwise this throws. The
        /// bounds follow the process DPI awareness and may be scaled values.
        /// </summary>
        public static POINT ScreenVirtualRes(int deviceIndex)
        {
            // return value
            POINT monitorRes = new POINT();

            System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
            monitorRes.X = screens[deviceIndex].Bounds.Width;
            monitorRes.Y = screens[deviceIndex].Bounds.Height;

            return monitorRes;
        }

        /// <summary>
        /// Structure for storing display settings 
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]    // For file  user32.dll ..
        public struct DEVMODE
        {
            private const int CCHDEVICENAME = 32;
            private const int CCHFORMNAME = 32;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;

            public int dmPositionX;
            public int dmPositionY;

            /// <summary>
            /// Occupies the same 4 bytes as the printer union fields dmOrientation and dmPaperSize.
            /// </summary>
            public System.Windows.Forms.ScreenOrientation dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }
    }   // END OF STATIC CLASS WindowHelpers
}   // END OF NAMESPACE LoopCalc
