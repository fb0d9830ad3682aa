/*
 * Holds part of the code-behind for a WPF main window that shows per-loop device counts and
 * battery calculation results. It declares Win32 imports for editing the system menu, passing
 * window messages on and turning key presses into characters. It also holds the window's layout
 * constants, view-model references, colour brushes and display state, and exposes the shared
 * hardware model and view models through static properties. DisplayCalcResultsBatt reads values
 * computed on the static AllDevices model and writes them as strings into the battery view model's
 * arrays. It then hands those arrays to the window's Display properties and picks result colours
 * from ModelHardware.CalcResultBatt. AddHotKeys binds a debug popup, and FindVisualChildren walks
 * the visual tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Input;
using LoopCalc.Models;
using LoopCalc.ViewModels;
using LoopCalc.Views;
using MigraDocCore.Rendering;
using NPOI.XSSF.UserModel;
using Newtonsoft.Json;
using PdfSharpCore.Pdf;
using LoopCalc.Properties;

namespace LoopCalc
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Main Window features

        /// <summary>
        /// Win32 system-menu calls. GetSystemMenu returns the window's menu handle,
        /// GetMenuItemCount sizes it, and RemoveMenu deletes an item by position when given the
        /// MF_BYPOSITION flag declared below.
        /// </summary>
        [DllImport("User32")]
        private static extern int RemoveMenu(IntPtr hMenu, int nPosition, int wFlags);
        [DllImport("User32")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [DllImport("User32")]
        private static extern int GetMenuItemCount(IntPtr hWnd);

        /// <summary>
        /// ToUnicode converts a virtual key, its scan code and a 256-byte keyboard state into
        /// characters written to the buffer. It returns how many characters it wrote, or a negative
        /// value for a dead key.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState, [System.Runtime.InteropServices.Out, MarshalAs(UnmanagedType.LPWStr)]
            StringBuilder pwszBuff, int cchBuff, uint wFlags);

        [DllImport("user32.dll")]
        public static extern bool GetKeyboardState(byte[] lpKeyState);

        [DllImport("user32.dll")]
        public static extern uint MapVirtualKey(uint uCode, MapType uMapType);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr DefWindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Turns a WPF Key into the text it types under the current layout and modifier state. It
        /// goes from the WPF key to the Win32 virtual key, then to the scan code, then through
        /// ToUnicode. The result is always exactly one character: a space when nothing is produced,
        /// otherwise the first character ToUnicode wrote.
        /// </summary>
        public static string GetCharFromKey(Key key)
        {
            char ch = ' ';

            int virtualKey = KeyInterop.VirtualKeyFromKey(key);
            byte[] keyboardState = new byte[256];
            // Reading the keyboard state here makes held modifiers such as Shift count, so the
            // same Key can yield an upper- or lower-case letter.
            GetKeyboardState(keyboardState);

            uint scanCode = MapVirtualKey((uint)virtualKey, MapType.MAPVK_VK_TO_VSC);
            // A capacity of 2 is passed as the buffer size, so ToUnicode writes at most two
            // characters.
            StringBuilder stringBuilder = new StringBuilder(2);

            int result = ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
            switch (result)
            {
                // Results -1 (dead key) and 0 (no translation) leave ch at its initial space, so
                // the caller gets " " rather than an empty string.
                case -1:
                    break;
                case 0:
                    break;
                case 1:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
                // When more than one character was produced, only the first is kept and the rest
                // of the buffer is dropped.
                default:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
            }
            return ch.ToString();
        }

        const double MAINWIN_WIDTH_COLLAPSED = 460;
        const double MAINWIN_HEIGHT_DEFAULT = 600;
        const double MAINROW_HEIGHT_DEFAULT = 571;

        const double HAMENU_WIDTH_COMPACT = 35;
        const double HAMENU_WIDTH_FULL = 190;

        const int SCROLL_PAGE_LOOPS = 350;
        const int SCROLL_PAGE_LOOPS_MAX = 700;

        public bool mainWinExpanded = false;
        private double MAINWIN_MINWIDTH_SWAP_ARROWFUNC; /// Ширина экрана до которой происходит 1-й из 3-х вариантов перезалива кнопок

        ViewModelDevDetectors vmDevDet;
        ViewModelDevModules vmDevMod;
        ViewModelDevAccessories vmDevAcc;
        ViewModelDevSounders vmDevSnd;
        ViewModelLoopLength vmLoopLen;
        ViewModelCrossSection vmCrossSec;
        ViewModelBattery vmBattery;
        ViewModelBattPeriphery vmBattPeriphery;
        ViewModelHelp vmHelp;
        ViewModelDevDetectorsFull vmFull_Det;
        ViewModelDevModulesFull vmFull_Mod;
        ViewModelDevSoundersFull vmFull_Snd;
        ViewModelBattFull vmFull_Batt;
        ViewModelLineFull vmFull_Line;

        public ModelLoopCalc ObjModelLoopCalc;
        public ModelBattCalc ObjModelBattCalc;

        DispatcherTimer hamenuTimer = new DispatcherTimer();
        bool openHamenu = false;
        bool canCloseHamenu = false;

        private int Max_H_offset = 999999999;

        public string[] TabsTextPrev = new string[2];
        private const int MF_BYPOSITION = 0x400;
        /// <summary>
        /// Standard Win32 values: WM_SYSCOMMAND carries the SC_ commands for maximize and restore,
        /// and WM_ENTERSIZEMOVE marks the start of a move or resize.
        /// </summary>
        public const Int32 WM_SYSCOMMAND = 0x112;
        public const int SC_MAXIMIZE = 0xf030;
        public const int SC_RESTORE = 0xf120;
        public const int WM_ENTERSIZEMOVE = 0x231;
        /// <summary>
        /// WM_NCHITTEST asks which part of the window a point lies on. The HT constants are the
        /// Win32 hit-test results for borders and corners, which the system uses to decide
        /// resizing.
        /// </summary>
        private const int WM_NCHITTEST = 0x84;
        private const int HTBORDER = 18;
        private const int HTBOTTOM = 15;
        private const int HTBOTTOMLEFT = 16;
        private const int HTBOTTOMRIGHT = 17;
        private const int HTLEFT = 10;
        private const int HTRIGHT = 11;
        private const int HTTOP = 12;
        private const int HTTOPLEFT = 13;
        private const int HTTOPRIGHT = 14;

        private Visibility lblConsumptionVisibility;

        private bool chbCompactHamenu = false;

        Button btnPrev_Category;
        Button btnPrev_Device;
        Button btnPrev_Loop;

        private int lastRealLoopBtn = 1;
        private bool realLoopBtnClick = false;

        /// <summary>
        /// Starts at the same value as SCROLL_PAGE_LOOPS but is a separate, mutable field.
        /// </summary>
        private int ScrollLoopsPage = 350;

        public bool[] ShowMessageBoxes = { true, true };

        string RightScrollArrow_ToolTipLast;
        string LeftScrollArrow_ToolTipLast;

        private string[] _displayCrossSecMax = new string[2] { "4", "4" };
        private string[] _displayRcMinMax = new string[2] { "5", "0" };
        private string _displayMIMICmax;
        private string[] _displayToneTypeMinMax = new string[2] { "0", "0" };
        private string _displayAccumCapacityMin;
        private string _displayAccumCapacityMax;

        private bool[] _displayCurrentPanel = new bool[2] { true, false };

        private string displayLangIcon = ("ENG");

        private bool bravotroVersion = false;
        private bool espVersion = false;
        private bool dorrezo = false;
        private bool bosec = false;
        private string tagBOSEC = "";

        string[] buttonTitles;

        bool[] activeCattegory = { true, false };
        bool[] activeCattegoryBatt = { true, false };
        bool[] activeRegimeBatt = { true, false };
        bool[] buttonVisibilityDevices = { false, false, false };

        FontFamily fontFamilyLbl;

        /// <summary>
        /// The readonly modifier fixes which brush each field refers to, but the brushes themselves
        /// stay unfrozen, so their colours can still be changed.
        /// </summary>
        internal readonly SolidColorBrush colorBkgWindow = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#DCDEE4"));
        internal readonly SolidColorBrush colorBkgActBtn = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#98A8EF"));
        internal readonly SolidColorBrush colorFrgActBtn = new SolidColorBrush(Colors.White);
        internal readonly SolidColorBrush colorBkgPassBtn = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#98A8EE"));
        internal readonly SolidColorBrush colorFrgPassBtn = new SolidColorBrush(Colors.Black);
        internal readonly SolidColorBrush colorBkgActLbl = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#98A8EF"));
        internal readonly SolidColorBrush colorFrgActLbl = new SolidColorBrush(Colors.White);
        internal readonly SolidColorBrush colorFrgConsumptionLbl = new SolidColorBrush(Colors.Black);
        /// <summary>
        /// Alpha 0x1b on white gives a nearly transparent light overlay behind passive labels.
        /// </summary>
        internal readonly SolidColorBrush colorBkgPassLbl = new SolidColorBrush(Color.FromArgb(0x1b, 0xFF, 0xFF, 0xFF));
        internal readonly SolidColorBrush colorFrgPassLbl = new SolidColorBrush(Colors.Black);

        /// <summary>
        /// Each of the four entries is its own brush instance, so recolouring one label's brush
        /// leaves the others unchanged.
        /// </summary>
        internal SolidColorBrush[] colorBkgAllDevicesLbl = new SolidColorBrush[] {
            new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1FFFFFFF")),
            new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1FFFFFFF")),
            new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1FFFFFFF")),
            new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1FFFFFFF"))
            };

        internal SolidColorBrush[] colorFrgAllDevicesLbl = new SolidColorBrush[] {
            new SolidColorBrush(Colors.Black),
            new SolidColorBrush(Colors.Black),
            new SolidColorBrush(Colors.Black),
            new SolidColorBrush(Colors.Black)
            };

        internal SolidColorBrush[] colorFrgConsumption = { new SolidColorBrush(Colors.Black), new SolidColorBrush(Colors.Black) };

        internal SolidColorBrush _colorFrgConsumptionTotalPan = new SolidColorBrush(Colors.Black);
        internal SolidColorBrush _colorFrgConsumptionTotalExt = new SolidColorBrush(Colors.Black);

        internal SolidColorBrush colorFrgResult = new SolidColorBrush(Colors.Green);

        /// <summary>
        /// DisplayCalcResultsBatt reassigns these two fields to colorFrgResult or colorFrgError and
        /// then pushes them to ForegroundBattCapPan and ForegroundBattCapExt.
        /// </summary>
        internal SolidColorBrush _colorFrgBattCapPan = new SolidColorBrush(Colors.Black);
        internal SolidColorBrush _colorFrgBattCapExt = new SolidColorBrush(Colors.Black);

        RadioButton radbtnPrev;

        string tagPanel;
        string tagDORREZO;
        string lblCategoryTmp;

        Label lbl1 = new Label();
        Label lbl2 = new Label();
        Label lbl3 = new Label();

        double row1Height;

        bool loopsTimerTicking = false;

        private readonly string[] _displayLoop;
        private string _displayProjVersion;

        #endregion

        #region class fields
        /// <summary>
        /// Набор устройств
        /// </summary>
        public static ModelHardware AllDevices
        {
            get { return allDevices; }
        }

        /// <summary>
        /// Ссылка на View окна Обзора
        /// </summary>
        public static ViewLineFull ObjViewLineFull
        {
            get { return objViewLineFull; }
        }

        /// <summary>
        /// Ссылка на ViewModel окна расчета шлейфов
        /// </summary>
        public static ViewModelLoopCalc ObjViewModelLoopCalc
        {
            get { return objViewModelLoopCalc; }
        }

        /// <summary>
        /// Ссылка на ViewModel окна расчета батарей
        /// </summary>
        public static ViewModelBattery ObjViewModelBattery
        {
            get { return objViewModelBattery; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The setter raises PropertyChanged with an explicit name. Writing the backing field
        /// directly, as showPopupWithInterimValues does, raises no notification.
        /// </summary>
        public LoopCalc.Models.ModelHardware._BattDebugValues[] DisplayBattDebugValues
        {
            get
            {
                return _displayBattDebugValues;
            }
            set
            {
                _displayBattDebugValues = value;
                OnPropertyChanged("DisplayBattDebugValues");
            }
        }
        private LoopCalc.Models.ModelHardware._BattDebugValues[] _displayBattDebugValues;
        
        /// <summary>
        /// Runs on Ctrl+Shift+Q through the command bound in AddHotKeys. Each call flips the
        /// popup's open state, and the text is rebuilt only when the call opens it. Closing
        /// therefore leaves the last text in place.
        /// </summary>
        private void showPopupWithInterimValues(object sender, ExecutedRoutedEventArgs e)
        {
            PupInfoInterimCalcs.IsOpen = !PupInfoInterimCalcs.IsOpen;
            if (PupInfoInterimCalcs.IsOpen == true)
            {
                string pup = ""; 
                // Takes a fresh snapshot of the debug values at each opening, so the popup
                // reflects the latest calculation.
                _displayBattDebugValues = allDevices.BattDebugValues;
                for (int i = 0; i < _displayBattDebugValues.Length; i++) {
                    // Each entry becomes one line. For example, an entry named "X" with value 1.5
                    // gives "X: 1.5\n". Value.ToString follows the current culture, and an empty
                    // array gives empty text.
                    pup += _displayBattDebugValues[i].Name + ": " + _displayBattDebugValues[i].Value.ToString() + "\n";
                }
                PupInfoInterimCalcs_Text.SetValue(TextBlock.TextProperty, pup);

            }
        }

        /// <summary>
        /// Any mouse press on the popup closes it, which is the second way to dismiss it besides
        /// repeating the hotkey.
        /// </summary>
        private void PupInfoInterimCalcs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PupInfoInterimCalcs.IsOpen = false;
        }

        /// <summary>
        /// Creates a RoutedCommand with a Ctrl+Shift+Q gesture and binds it to
        /// showPopupWithInterimValues through the window's CommandBindings. The shortcut therefore
        /// works while focus is inside this window.
        /// </summary>
        private void AddHotKeys()
        {
            try
            {
                // режим отладки
                RoutedCommand showInfoInterCalcsCmd = new RoutedCommand();
                showInfoInterCalcsCmd.InputGestures.Add(new KeyGesture(Key.Q, System.Windows.Input.ModifierKeys.Control | System.Windows.Input.ModifierKeys.Shift));
                CommandBindings.Add(new CommandBinding(showInfoInterCalcsCmd, showPopupWithInterimValues));
                // режим отладки

            }
            catch (Exception ex)
            {
                // Any failure is shown as the full exception text, with the window title taken
                // from the application resource "lbl_Title".
                MessageBox.Show(ex.ToString(), ((System.Windows.Application.Current.Resources)["lbl_Title"]).ToString());
            }
        }

        /// <summary>
        /// Copies the results computed on AllDevices into ObjViewModelBattery's arrays, formatted
        /// as strings, and assigns each array to the matching Display property. It must run after
        /// AllDevices has been recalculated, since it only reads those values. Eight loops, indexes
        /// 0 to 7, are handled.
        /// </summary>
        public void DisplayCalcResultsBatt()
        {
            for (int i = 0; i < 8; i++)
            {
                // The loop's total is the sum of its four device counters. For example, 3
                // detectors, 2 modules, 0 accessories and 1 sounder give "6".
                ObjViewModelBattery.displayCountersSumForLoop[i] = (AllDevices.CountDetectors[i] +
                                                                     AllDevices.CountModules[i] +
                                                                     AllDevices.CountAccessories[i] +
                                                                     AllDevices.CountSounders[i]).ToString();

                // The total is parsed back from its string, so "6" makes the loop's controller
                // flag true and "0" makes it false.
                ObjViewModelBattery.displayLoopControllers[i] = int.Parse(ObjViewModelBattery.displayCountersSumForLoop[i]) > 0; // loop0 is loop1
            }
            DisplayCountersSumForLoop = ObjViewModelBattery.displayCountersSumForLoop;
            DisplayLoopControllers = ObjViewModelBattery.displayLoopControllers;

            // накопленный ток
            ObjViewModelBattery._displayAccumCap[0] = string.Format("{0:0.00000}", AllDevices.AccumCap[0]);
            // Both entries use five decimals, so 0.1234567 is shown as "0.12346". The same format
            // is used for the PS and PSx1 values below.
            ObjViewModelBattery._displayAccumCap[1] = string.Format("{0:0.00000}", AllDevices.AccumCap[1]);
            DisplayAccumCap = ObjViewModelBattery._displayAccumCap;

            // Накопленный ток в составе ПС
            ObjViewModelBattery._displayAccumCapPS[0] = string.Format("{0:0.00000}", AllDevices.AccumCapPS[0]);
            ObjViewModelBattery._displayAccumCapPS[1] = string.Format("{0:0.00000}", AllDevices.AccumCapPS[1]);
            DisplayAccumCapPS = ObjViewModelBattery._displayAccumCapPS;

            // Накопленный ток в составе ПС умножено 1
            ObjViewModelBattery._displayAccumCapPSx1[0] = string.Format("{0:0.00000}", AllDevices.AccumCapPSx1[0]);
            ObjViewModelBattery._displayAccumCapPSx1[1] = string.Format("{0:0.00000}", AllDevices.AccumCapPSx1[1]);
            DisplayAccumCapPSx1 = ObjViewModelBattery._displayAccumCapPSx1;

            // Расчетная емкость
            ObjViewModelBattery.displayCalcCapacity[0] = AllDevices.BattCapacityCalc[0].ToString();
            // The second calculated capacity is replaced by ZERO_INT_FORMAT when loops at indexes
            // 4 to 7 all have zero devices. Otherwise the computed value is shown. The first
            // capacity is always shown as computed.
            if (AllDevices.CountAllDevices[7] == 0 &&
                AllDevices.CountAllDevices[6] == 0 &&
                AllDevices.CountAllDevices[5] == 0 &&
                AllDevices.CountAllDevices[4] == 0)
            {
                ObjViewModelBattery.displayCalcCapacity[1] = ZERO_INT_FORMAT;
            }
            else
            {
                ObjViewModelBattery.displayCalcCapacity[1] = AllDevices.BattCapacityCalc[1].ToString();
            }
            DisplayCalcCapacity = ObjViewModelBattery.displayCalcCapacity;

            // Module counts and the PS72 values are shown as computed, with no zero substitution.
            ObjViewModelBattery.displayBattModules[0] = AllDevices.BattModulesCalc[0].ToString();
            ObjViewModelBattery.displayBattModules[1] = AllDevices.BattModulesCalc[1].ToString();
            DisplayBattModules = ObjViewModelBattery.displayBattModules;

            ObjViewModelBattery.displayAccumPS72[0] = AllDevices.BattAccumPS72Calc[0].ToString();
            ObjViewModelBattery.displayAccumPS72[1] = AllDevices.BattAccumPS72Calc[1].ToString();
            DisplayAccumPS72 = ObjViewModelBattery.displayAccumPS72;

            // The minimum panel capacity is taken as it already stands in the view model and is
            // not recomputed here.
            DisplayPanelMinBatteryCapacity = ObjViewModelBattery._displayPanelMinBatteryCapacity;
            // CalcResultBatt sets the colours by range. Below 0, both capacities turn green. From
            // 0 to 3, only the panel capacity is marked as an error. From 4 to 7, the extension
            // capacity is marked and the panel capacity turns green, as no panel loop is in fault.
            // At 8 or above, neither brush changes.
            if (ModelHardware.CalcResultBatt < 0) // enough
            {
                // The brushes are only ever reassigned, never reset to black. The 0 to 3 branch
                // leaves the extension brush as an earlier call set it.
                _colorFrgBattCapPan = colorFrgResult;
                _colorFrgBattCapExt = colorFrgResult;
            }
            else if (ModelHardware.CalcResultBatt < 4) // pan + ext + any loop fault
            {
                _colorFrgBattCapPan = colorFrgError;
            }
            else if (ModelHardware.CalcResultBatt < 8) // ext + any loop fault
            {
                _colorFrgBattCapPan = colorFrgResult;
                _colorFrgBattCapExt = colorFrgError;
            }
            // The brushes are pushed after the range check, so a result of 8 or more re-sends the
            // brushes from an earlier call.
            ForegroundBattCapPan = _colorFrgBattCapPan;
            ForegroundBattCapExt = _colorFrgBattCapExt;

            
            // Only slot 9 of the periphery counters is refreshed here, from CounterPer[1]. The
            // other slots keep their current values.
            ObjViewModelBattery._displayPeripheryCounter[9] = AllDevices.CounterPer[1].ToString();
            DisplayPeripheryCounter = ObjViewModelBattery._displayPeripheryCounter;

        }

        #endregion
        public event PropertyChangedEventHandler PropertyChanged;    //определяем событие для отслеживания изменений
        /// <summary>
        /// CallerMemberName fills in the calling property's name when no argument is given. The
        /// null-conditional call does nothing when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Lazily yields every visual descendant of type T, depth-first, with each match yielded
        /// before its own descendants. A null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj)
           where T : DependencyObject
        {
            if (depObj != null)
            {
                // The child count is read again on every pass, because the enumeration is lazy and
                // the tree can change between yields.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    // The recursion descends into every child, not only matching ones, so a match
                    // nested under a control of another type is still found.
                    foreach (T childOfChild in MainWindow.FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
    } // MainWindow
}
