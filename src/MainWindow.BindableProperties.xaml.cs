/*
 * Exposes the window's bindable state to WPF data binding and handles switching between categories
 * and device groups. Most properties forward to fields of ObjViewModelLoopCalc or
 * ObjViewModelBattery, or to the window's own fields, and raise PropertyChanged from their setter
 * so bound controls refresh. A few getters instead reformat or derive what they return. tagToIndex
 * turns a button's Tag into an index and marks activeCattegory. setActiveButton and
 * setActiveButton_Devices use that index to restyle buttons, move UserContent1 within the grid,
 * pick its DataContext, and finally call DisplayCalcResults. Both rely on shared window state:
 * btnPrev_Category, btnPrev_Device, mainWinExpanded and the lazily created device view models.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Newtonsoft.Json;




namespace LoopCalc
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {

        #region Bindable properties:

        /// <summary>
        /// The jagged brush arrays are handed out by reference. Changing one element in place
        /// raises no notification; only assigning a whole new array through the setter does.
        /// </summary>
        public SolidColorBrush[][] BackgroundColorMod
        {
            get
            {
                return ObjViewModelLoopCalc.backgroundColorMod;
            }
            set
            {
                ObjViewModelLoopCalc.backgroundColorMod = value;
                OnPropertyChanged("BackgroundColorMod");
            }
        }
        public SolidColorBrush[][] BackgroundColorAcc
        {
            get
            {
                return ObjViewModelLoopCalc.backgroundColorAcc;
            }
            set
            {
                ObjViewModelLoopCalc.backgroundColorAcc = value;
                OnPropertyChanged("BackgroundColorAcc");
            }
        }
        public SolidColorBrush[][] BackgroundColorSnd
        {
            get
            {
                return ObjViewModelLoopCalc.backgroundColorSnd;
            }
            set
            {
                ObjViewModelLoopCalc.backgroundColorSnd = value;
                OnPropertyChanged("BackgroundColorSnd");
            }
        }
        /// <summary>
        /// These two brush arrays live on the battery view model rather than the loop view model,
        /// but follow the same forward-and-notify pattern.
        /// </summary>
        public SolidColorBrush[] BackgroundColorPer
        {
            get
            {
                return ObjViewModelBattery.backgroundColorPer;
            }
            set
            {
                ObjViewModelBattery.backgroundColorPer = value;
                OnPropertyChanged("BackgroundColorPer");
            }
        }
        public SolidColorBrush[] BackgroundColorBat
        {
            get
            {
                return ObjViewModelBattery.backgroundColorBat;
            }
            set
            {
                ObjViewModelBattery.backgroundColorBat = value;
                OnPropertyChanged("BackgroundColorBat");
            }
        }
        /// <summary>
        /// Text colour, font weight and background arrays all share the same suffix, so the XAML
        /// can style one group of cells from three parallel arrays.
        /// </summary>
        public SolidColorBrush[] ForegroundColorTT
        {
            get
            {
                return ObjViewModelLoopCalc.foregroundColorTT;
            }
            set
            {
                ObjViewModelLoopCalc.foregroundColorTT = value;
                OnPropertyChanged("ForegroundColorTT");
            }
        }
        public FontWeight[] FontWeightTT
        {
            get
            {
                return ObjViewModelLoopCalc.fontWeightTT;
            }
            set
            {
                ObjViewModelLoopCalc.fontWeightTT = value;
                OnPropertyChanged("FontWeightTT");
            }
        }
        public SolidColorBrush[] BackgroundColorTT
        {
            get
            {
                return ObjViewModelLoopCalc.backgroundColorTT;
            }
            set
            {
                ObjViewModelLoopCalc.backgroundColorTT = value;
                OnPropertyChanged("BackgroundColorTT");
            }
        }
        /// <summary>
        /// A property pair of foreground and background jagged arrays, stored on the loop view
        /// model.
        /// </summary>
        public SolidColorBrush[][] ForegroundColorLL
        {
            get
            {
                return ObjViewModelLoopCalc.foregroundColorLL;
            }
            set
            {
                ObjViewModelLoopCalc.foregroundColorLL = value;
                OnPropertyChanged("ForegroundColorLL");
            }
        }
        public SolidColorBrush[][] BackgroundColorLL
        {
            get
            {
                return ObjViewModelLoopCalc.backgroundColorLL;
            }
            set
            {
                ObjViewModelLoopCalc.backgroundColorLL = value;
                OnPropertyChanged("BackgroundColorLL");
            }
        }
        public SolidColorBrush[][] ForegroundColorCS
        {
            get
            {
                return ObjViewModelLoopCalc.foregroundColorCS;
            }
            set
            {
                ObjViewModelLoopCalc.foregroundColorCS = value;
                OnPropertyChanged("ForegroundColorCS");
            }
        }
        /// <summary>
        /// Unlike most colour properties, this setter drops null, so the stored array is never
        /// replaced by null through binding or code.
        /// </summary>
        public SolidColorBrush[][] BackgroundColorCS
        {
            get
            {
                return ObjViewModelLoopCalc.backgroundColorCS;
            }
            set
            {
                // When null comes in, the field is left as it was and no PropertyChanged is raised
                // either.
                if (value != null)
                {
                    ObjViewModelLoopCalc.backgroundColorCS = value;
                    OnPropertyChanged("BackgroundColorCS");
                }
            }
        }
        /// <summary>
        /// The getter has a side effect: each read rewrites the view model's strings in place
        /// before returning the same array.
        /// </summary>
        public string[] DisplayConsumptionLoop
        {
            get
            {
                // Exactly eight entries are rewritten. The array must therefore hold at least
                // eight elements, each parseable by double.Parse under the current culture, or the
                // read throws.
                for (int loop = 0; loop < 8; loop++)
                {
                    // The "0" format rounds to a whole number and drops decimals. For example,
                    // "12.6" is stored back as "13" and "4" stays "4".
                    ObjViewModelLoopCalc.displayConsumptionLoop[loop] = string.Format("{0:0}", double.Parse(ObjViewModelLoopCalc.displayConsumptionLoop[loop]));

                }
                return ObjViewModelLoopCalc.displayConsumptionLoop;
            }
            set
            {
                ObjViewModelLoopCalc.displayConsumptionLoop = value;
                OnPropertyChanged("DisplayConsumptionLoop");
            }
        }

        /// <summary>
        /// The getter returns a formatted view, while the setter stores the raw string. The value
        /// kept on the view model must therefore stay a plain number without the unit.
        /// </summary>
        public string DisplayConsumptionTotalPan
        {
            get
            {
                // The stored string is parsed and shown with two decimals plus the unit suffix.
                // For example, "1.5" becomes "1.50 A".
                return (string.Format("{0:0.00}", double.Parse(ObjViewModelLoopCalc._displayConsumptionTotalPan))) + " A";
            }
            set
            {
                // The raw value is stored as given; formatting happens only on read.
                ObjViewModelLoopCalc._displayConsumptionTotalPan = value;
                OnPropertyChanged("DisplayConsumptionTotalPan");
            }
        }
        /// <summary>
        /// This works like DisplayConsumptionTotalPan but reads the separate extender total field;
        /// "2" is read back as "2.00 A".
        /// </summary>
        public string DisplayConsumptionTotalExt
        {
            get
            {
                return (string.Format("{0:0.00}", double.Parse(ObjViewModelLoopCalc._displayConsumptionTotalExt))) + " A";
            }
            set
            {               
                ObjViewModelLoopCalc._displayConsumptionTotalExt = value;
                OnPropertyChanged("DisplayConsumptionTotalExt");
            }
        }

        
        /// <summary>
        /// Null assignments are ignored here, so the cross-section input array keeps its previous
        /// contents.
        /// </summary>
        public string[] DisplayCrossSecInput
        {
            get
            {
                return ObjViewModelLoopCalc.displayCrossSecInput;
            }
            set
            {
                // This null guard appears only on some string-array properties (cross-section
                // input, Rc, loop length input, cable lengths). The others accept null.
                if (value != null)
                {
                    ObjViewModelLoopCalc.displayCrossSecInput = value;
                    OnPropertyChanged("DisplayCrossSecInput");
                }
            }
        }
        /// <summary>
        /// The setter applies the same null filter as DisplayCrossSecInput before storing on the
        /// loop view model and notifying.
        /// </summary>
        public string[] DisplayRc
        {
            get
            {
                return ObjViewModelLoopCalc.displayRc;
            }
            set
            {
                if (value != null)
                {
                    ObjViewModelLoopCalc.displayRc = value;
                    OnPropertyChanged("DisplayRc");
                }
            }
        }
        /// <summary>
        /// The four loop-length arrays D1, D2, S1 and S2 are plain forwards with no null check.
        /// </summary>
        public string[] DisplayLoopLenD1
        {
            get
            {
                return ObjViewModelLoopCalc.displayLoopLenD1;
            }
            set
            {
                ObjViewModelLoopCalc.displayLoopLenD1 = value;
                OnPropertyChanged("DisplayLoopLenD1");
            }
        }
        public string[] DisplayLoopLenD2
        {
            get
            {
                return ObjViewModelLoopCalc.displayLoopLenD2;
            }
            set
            {
                ObjViewModelLoopCalc.displayLoopLenD2 = value;
                OnPropertyChanged("DisplayLoopLenD2");
            }
        }
        public string[] DisplayLoopLenS1
        {
            get
            {
                return ObjViewModelLoopCalc.displayLoopLenS1;
            }
            set
            {
                ObjViewModelLoopCalc.displayLoopLenS1 = value;
                OnPropertyChanged("DisplayLoopLenS1");
            }
        }
        public string[] DisplayLoopLenS2
        {
            get
            {
                return ObjViewModelLoopCalc.displayLoopLenS2;
            }
            set
            {
                ObjViewModelLoopCalc.displayLoopLenS2 = value;
                OnPropertyChanged("DisplayLoopLenS2");
            }
        }
        /// <summary>
        /// The getter repairs an empty array on read, and the setter refuses null. Together, the
        /// getter never returns null from a null assignment made through this property.
        /// </summary>
        public string[] DisplayLoopLenInput
        {
            get
            {
                if (ObjViewModelLoopCalc.displayLoopLenInput.Length == 0)
                {
                    // An empty array gets back its eight loop slots, each set to zero.
                    ObjViewModelLoopCalc.displayLoopLenInput = Enumerable.Repeat(ZERO_INT_FORMAT, 8).ToArray();
                }
                    return ObjViewModelLoopCalc.displayLoopLenInput;
            }
            set
            {
                // Null is ignored, matching the other input arrays, so the getter's empty-length
                // check only ever sees an array.
                if (value != null)
                {
                    ObjViewModelLoopCalc.displayLoopLenInput = value;
                    OnPropertyChanged("DisplayLoopLenInput");
                }
            }
        }
        /// <summary>
        /// Cable lengths to the first device are kept in two parallel arrays, A and B, each guarded
        /// against null.
        /// </summary>
        public string[] DisplayCableLenTo1stDeviceA
        {
            get
            {
                return ObjViewModelLoopCalc.displayCableLenTo1stDeviceA;
            }
            set
            {
                if (value != null)
                {
                    ObjViewModelLoopCalc.displayCableLenTo1stDeviceA = value;
                    OnPropertyChanged("DisplayCableLenTo1stDeviceA");
                }
            }
        }
        public string[] DisplayCableLenTo1stDeviceB
        {
            get
            {
                return ObjViewModelLoopCalc.displayCableLenTo1stDeviceB;
            }
            set
            {
                if (value != null)
                {
                    ObjViewModelLoopCalc.displayCableLenTo1stDeviceB = value;
                    OnPropertyChanged("DisplayCableLenTo1stDeviceB");
                }
            }
        }
        /// <summary>
        /// The cross-section D1, D2, S1 and S2 arrays mirror the loop-length ones: plain forwards
        /// without a null check.
        /// </summary>
        public string[] DisplayCrossSecD1
        {
            get
            {
                return ObjViewModelLoopCalc.displayCrossSecD1;
            }
            set
            {
                ObjViewModelLoopCalc.displayCrossSecD1 = value;
                OnPropertyChanged("DisplayCrossSecD1");
            }
        }
        public string[] DisplayCrossSecD2
        {
            get
            {
                return ObjViewModelLoopCalc.displayCrossSecD2;
            }
            set
            {
                ObjViewModelLoopCalc.displayCrossSecD2 = value;
                OnPropertyChanged("DisplayCrossSecD2");
            }
        }
        public string[] DisplayCrossSecS1
        {
            get
            {
                return ObjViewModelLoopCalc.displayCrossSecS1;
            }
            set
            {
                ObjViewModelLoopCalc.displayCrossSecS1 = value;
                OnPropertyChanged("DisplayCrossSecS1");
            }
        }
        public string[] DisplayCrossSecS2
        {
            get
            {
                return ObjViewModelLoopCalc.displayCrossSecS2;
            }
            set
            {
                ObjViewModelLoopCalc.displayCrossSecS2 = value;
                OnPropertyChanged("DisplayCrossSecS2");
            }
        }
        /// <summary>
        /// Unlike the view-model forwards, these min/max arrays are stored on window fields.
        /// </summary>
        public string[] DisplayCrossSecMax
        {
            get
            {
                return _displayCrossSecMax;
            }
            set
            {
                _displayCrossSecMax = value;
                OnPropertyChanged("DisplayCrossSecMax");
            }
        }
        /// <summary>
        /// A window-field property: store, then notify.
        /// </summary>
        public string[] DisplayRcMinMax
        {
            get
            {
                return _displayRcMinMax;
            }
            set
            {
                _displayRcMinMax = value;
                OnPropertyChanged("DisplayRcMinMax");
            }
        }
        /// <summary>
        /// The getter recomputes the value from AllDevices.PanelType on every read and overwrites
        /// the field. A value set through the setter is therefore replaced the next time the
        /// property is read.
        /// </summary>
        public string DisplayMIMICmax
        {
            get
            {
                // PanelType 0 and 1 both give "20", 2 gives "5", and any other value falls through
                // to "0".
                if (AllDevices.PanelType == 0)
                {
                    _displayMIMICmax = 20.ToString();
                }

               
                else if (AllDevices.PanelType == 1)
                {
                    _displayMIMICmax = 20.ToString();
                }
                else if (AllDevices.PanelType == 2)
                {
                    _displayMIMICmax = 5.ToString();
                }
                else
                {
                    // "0" is the fallback for any panel type not listed above.
                    _displayMIMICmax = "0";
                }
                return _displayMIMICmax;
            }
            set
            {
                _displayMIMICmax = value;
                OnPropertyChanged("DisplayMIMICmax");
            }
        }
        /// <summary>
        /// Stored in a window field, like the other min/max arrays.
        /// </summary>
        public string[] DisplayToneTypeMinMax
        {
            get
            {
                return _displayToneTypeMinMax;
            }
            set
            {
                _displayToneTypeMinMax = value;
                OnPropertyChanged("DisplayToneTypeMinMax");
            }
        }
        /// <summary>
        /// This bool is stored on the loop view model, so tooltip visibility follows that object's
        /// state.
        /// </summary>
        public bool ExplicitToneTypeTooltipVisibility
        {
            get
            {
                return ObjViewModelLoopCalc._explicitToneTypeTooltipVisibility;
            }
            set
            {
                ObjViewModelLoopCalc._explicitToneTypeTooltipVisibility = value;
                OnPropertyChanged("ExplicitToneTypeTooltipVisibility");
            }
        }
        /// <summary>
        /// The accumulator capacity arrays (plain, PS and PSx1) forward to the battery view model's
        /// fields.
        /// </summary>
        public string[] DisplayAccumCap
        {
            get
            {
                return ObjViewModelBattery._displayAccumCap;

            }
            set
            {
                ObjViewModelBattery._displayAccumCap = value;
                OnPropertyChanged("DisplayAccumCap");
            }
        }
        public string[] DisplayAccumCapPS
        {
            get
            {
                return ObjViewModelBattery._displayAccumCapPS;
            }
            set
            {
                ObjViewModelBattery._displayAccumCapPS = value;
                OnPropertyChanged("DisplayAccumCapPS");
            }
        }
        public string[] DisplayAccumCapPSx1
        {
            get
            {
                return ObjViewModelBattery._displayAccumCapPSx1;
            }
            set
            {
                ObjViewModelBattery._displayAccumCapPSx1 = value;
                OnPropertyChanged("DisplayAccumCapPSx1");
            }
        }
        /// <summary>
        /// Calculated capacity, battery modules, PS72 and periphery maximum arrays all forward to
        /// the battery view model without validation.
        /// </summary>
        public string[] DisplayCalcCapacity
        {
            get
            {
                return ObjViewModelBattery.displayCalcCapacity;
            }
            set
            {
                ObjViewModelBattery.displayCalcCapacity = value;
                OnPropertyChanged("DisplayCalcCapacity");
            }
        }

        public string[] DisplayBattModules
        {
            get
            {
                return ObjViewModelBattery.displayBattModules;
            }
            set
            {
                ObjViewModelBattery.displayBattModules = value;
                OnPropertyChanged("DisplayBattModules");
            }
        }
        public string[] DisplayAccumPS72
        {
            get
            {
                return ObjViewModelBattery.displayAccumPS72;
            }
            set
            {
                ObjViewModelBattery.displayAccumPS72 = value;
                OnPropertyChanged("DisplayAccumPS72");
            }
        }
        public string[] DisplayPeripheryArrMax
        {
            get
            {
                return ObjViewModelBattery.displayPeripheryArrMax;
            }
            set
            {
                ObjViewModelBattery.displayPeripheryArrMax = value;
                OnPropertyChanged("DisplayPeripheryArrMax");
            }
        }

        public string DisplayAccumCapacityMin
        {
            get
            {
                return _displayAccumCapacityMin;
            }
            set
            {
                _displayAccumCapacityMin = value;
                OnPropertyChanged("DisplayAccumCapacityMin");
            }
        }
        public string DisplayAccumCapacityMax
        {
            get
            {
                return _displayAccumCapacityMax;
            }
            set
            {
                _displayAccumCapacityMax = value;
                OnPropertyChanged("DisplayAccumCapacityMax");
            }
        }
        /// <summary>
        /// This string forward reads and writes the battery view model's current accumulator
        /// capacity.
        /// </summary>
        public string DisplayAccumCapacity
        {
            get
            {
                return ObjViewModelBattery.displayAccumCapacity;
            }
            set
            {
                ObjViewModelBattery.displayAccumCapacity = value;
                OnPropertyChanged("DisplayAccumCapacity");
            }
        }

        /// <summary>
        /// Panel and extender minimum capacities are doubles, not strings, so bindings to them rely
        /// on WPF's own conversion for display.
        /// </summary>
        public double DisplayPanelMinBatteryCapacity
        {
            get
            {
                return ObjViewModelBattery._displayPanelMinBatteryCapacity;
            }
            set
            {
                ObjViewModelBattery._displayPanelMinBatteryCapacity = value;
                OnPropertyChanged("DisplayPanelMinBatteryCapacity");
            }
        }
        public double DisplayExtenderMinBatteryCapacity
        {
            get
            {
                return ObjViewModelBattery._displayExtenderMinBatteryCapacity;
            }
            set
            {
                ObjViewModelBattery._displayExtenderMinBatteryCapacity = value;
                OnPropertyChanged("DisplayExtenderMinBatteryCapacity");
            }
        }
        /// <summary>
        /// The battery minimum and maximum arrays are forwarded to the battery view model.
        /// </summary>
        public string[] DisplayBatArrMin
        {
            get
            {
                return ObjViewModelBattery._displayBatArrMin;
            }
            set
            {
                ObjViewModelBattery._displayBatArrMin = value;
                OnPropertyChanged("DisplayBatArrMin");
            }
        }
        public string[] DisplayBatArrMax
        {
            get
            {
                return ObjViewModelBattery._displayBatArrMax;
            }
            set
            {
                ObjViewModelBattery._displayBatArrMax = value;
                OnPropertyChanged("DisplayBatArrMax");
            }
        }
        /// <summary>
        /// Selected panels are stored as strings on the loop view model. The parallel bool array
        /// DisplayCurrentPanel is kept on the window.
        /// </summary>
        public string[] DisplaySelectedPanel
        {
            get
            {
                return ObjViewModelLoopCalc.displaySelectedPanel;
            }
            set
            {
                ObjViewModelLoopCalc.displaySelectedPanel = value;
                OnPropertyChanged("DisplaySelectedPanel");
            }
        }
        /// <summary>
        /// Replacing the whole array notifies; flipping one element does not.
        /// </summary>
        public bool[] DisplayCurrentPanel
        {
            get
            {
                return _displayCurrentPanel;
            }
            set
            {
                _displayCurrentPanel = value;
                OnPropertyChanged("DisplayCurrentPanel");
            }
        }
        /// <summary>
        /// Focus state and calculation starter for cross-section/Rc are stored on the loop view
        /// model. Both are written in one line with an immediate notification.
        /// </summary>
        public int[] DisplayCsRcOnFocus
        {
            get { return ObjViewModelLoopCalc._displayCsRcOnFocus; }
            set{ ObjViewModelLoopCalc._displayCsRcOnFocus = value; OnPropertyChanged("DisplayCsRcOnFocus"); }
        }
        public string[] DisplayCsRcCalcStarter
        {
            get { return ObjViewModelLoopCalc._displayCsRcCalcStarter; }
            set { ObjViewModelLoopCalc._displayCsRcCalcStarter = value; OnPropertyChanged("DisplayCsRcCalcStarter"); }
        }
        /// <summary>
        /// Input and class number strings forward to the loop view model.
        /// </summary>
        public string DisplayInputNr
        {
            get
            {
                return ObjViewModelLoopCalc._displayInputNr;
            }
            set
            {
                ObjViewModelLoopCalc._displayInputNr = value;
                OnPropertyChanged("DisplayInputNr");
            }
        }
        public string DisplayClassNr
        {
            get
            {
                return ObjViewModelLoopCalc._displayClassNr;
            }
            set
            {
                ObjViewModelLoopCalc._displayClassNr = value;
                OnPropertyChanged("DisplayClassNr");
            }
        }
        /// <summary>
        /// Border values per text box are ints on the loop view model. Bindings must convert them
        /// to whatever the XAML expects.
        /// </summary>
        public int[] DisplayTextboxBorder
        {
            get
            {
                return ObjViewModelLoopCalc._displayTextboxBorder;
            }
            set
            {
                ObjViewModelLoopCalc._displayTextboxBorder = value;
                OnPropertyChanged("DisplayTextboxBorder");
            }
        }
        /// <summary>
        /// The below and above tooltip flags are jagged bool arrays. As with the brush arrays, only
        /// a new top-level array raises a change.
        /// </summary>
        public bool[][] DisplayTooltips_Below
        {
            get
            {
                return ObjViewModelLoopCalc._displayTooltips_Below;
            }
            set
            {
                ObjViewModelLoopCalc._displayTooltips_Below = value;
                OnPropertyChanged("DisplayTooltips_Below");
            }
        }
        public bool[][] DisplayTooltips_Above
        {
            get
            {
                return ObjViewModelLoopCalc._displayTooltips_Above;
            }
            set
            {
                ObjViewModelLoopCalc._displayTooltips_Above = value;
                OnPropertyChanged("DisplayTooltips_Above");
            }
        }
        public string[] DisplayTooltipsStringsMin_Inputs
        {
            get { return _displayTooltipsStringsMin_Inputs; }
            set { OnPropertyChanged("DisplayTooltipsStringsMin_Inputs"); }
        }
        public string[] DisplayTooltipsStringsMax_Inputs
        {
            get { return _displayTooltipsStringsMax_Inputs; }
            set { OnPropertyChanged("DisplayTooltipsStringsMax_Inputs"); }
        }
        /// <summary>
        /// The toggle-window tooltip text forwards to the loop view model.
        /// </summary>
        public string DisplayTooltip_ToggleWin
        {
            get
            {
                return ObjViewModelLoopCalc._displayTooltip_ToggleWin;
            }
            set
            {
                ObjViewModelLoopCalc._displayTooltip_ToggleWin = value;
                OnPropertyChanged("DisplayTooltip_ToggleWin");
            }
        }
        /// <summary>
        /// Menu width, menu image and compact state are all strings on the loop view model, so
        /// width and compactness are carried as text.
        /// </summary>
        public string DisplayHamenuWidth
        {
            get
            {
                return ObjViewModelLoopCalc.displayHamenuWidth;
            }
            set
            {
                ObjViewModelLoopCalc.displayHamenuWidth = value;
                OnPropertyChanged("DisplayHamenuWidth");
            }
        }
        public string DisplayImgHamenu
        {
            get
            {
                return ObjViewModelLoopCalc._displayImgHamenu;
            }
            set
            {
                ObjViewModelLoopCalc._displayImgHamenu = value;
                OnPropertyChanged("DisplayImgHamenu");
            }
        }
        public string HamenuCompact
        {
            get
            {
                return ObjViewModelLoopCalc._hamenuCompact;
            }
            set
            {
                ObjViewModelLoopCalc._hamenuCompact = value;
                OnPropertyChanged("HamenuCompact");
            }
        }
        public string DisplayImgToggleWindow
        {
            get
            {
                return ObjViewModelLoopCalc._displayImgToggleWindow;
            }
            set
            {
                ObjViewModelLoopCalc._displayImgToggleWindow = value;
                OnPropertyChanged("DisplayImgToggleWindow");
            }
        }
        /// <summary>
        /// Consumption label visibility is held on the window as a Visibility value, not on a view
        /// model.
        /// </summary>
        public Visibility DisplayConsumptionLabels
        {
            get
            {
                return lblConsumptionVisibility;
            }
            set
            {
                lblConsumptionVisibility = value;
                OnPropertyChanged("DisplayConsumptionLabels");
            }
        }
        /// <summary>
        /// The compact-menu check box state is a window field with notification.
        /// </summary>
        public bool ChbCompactHamenu
        {
            get
            {
                return chbCompactHamenu;
            }
            set
            {
                chbCompactHamenu = value;
                OnPropertyChanged("ChbCompactHamenu");
            }
        }
        /// <summary>
        /// The language icon string is a window field with notification.
        /// </summary>
        public string DisplayLangIcon
        {
            get
            {
                return displayLangIcon;
            }
            set
            {
                displayLangIcon = value;
                OnPropertyChanged("DisplayLangIcon");
            }
        }


        /// <summary>
        /// These four bool flags are each stored in a window field and announced on set. Nothing in
        /// this partial class reads them.
        /// </summary>
        public bool BravotroVersion
        {
            get
            {
                return bravotroVersion;
            }

            set
            {
                bravotroVersion = value;
                OnPropertyChanged("BravotroVersion");
            }
        }
        public bool ESPVersion
        {
            get
            {
                return espVersion;
            }

            set
            {
                espVersion = value;
                OnPropertyChanged("ESPVersion");
            }
        }
        public bool Dorrezo
        {
            get
            {
                return dorrezo;
            }

            set
            {
                dorrezo = value;
                OnPropertyChanged("Dorrezo");
            }
        }
        public bool Bosec
        {
            get
            {
                return bosec;
            }

            set
            {
                bosec = value;
                OnPropertyChanged("Bosec");
            }
        }


        /// <summary>
        /// The getter is read-only and computes a fresh string each time; nothing can set it.
        /// </summary>
        public string TextBoxMaxLength
        {
            get
            {
                // Starting from 250, the next line replaces the value with the number of its
                // decimal digits.
                int maxLength = 250;
                // "250" has three characters, so maxLength becomes 3 and the property returns "3".
                maxLength = maxLength.ToString().Length;
                return (maxLength.ToString());
            }
        }
        /// <summary>
        /// The array is filled by setActiveButton from resources. Since it has no setter, bindings
        /// are not told when its elements change.
        /// </summary>
        public object[] ButtonTitles
        {
            get
            {
                return buttonTitles;
            }
        }
        /// <summary>
        /// The category flag arrays are exposed read-only. The window fields are mutated in place
        /// by tagToIndex and setActiveCategory without notification.
        /// </summary>
        public bool[] ActiveCattegory
        {
            get { return activeCattegory; }
        }
        public bool[] ActiveCattegoryBatt
        {
            get { return activeCattegoryBatt; }
        }
        public bool[] ActiveRegimeBatt
        {
            get { return activeRegimeBatt; }
        }
        public bool[] ButtonVisibilityDevices
        {
            get{ return buttonVisibilityDevices; }
        }
        /// <summary>
        /// Override mode for cross-section forwards to the loop view model and notifies.
        /// </summary>
        public bool OverrideModeCS
        {
            get { return ObjViewModelLoopCalc.overrideModeCS; }
            set { ObjViewModelLoopCalc.overrideModeCS = value; OnPropertyChanged("OverrideModeCS"); }
        }
        /// <summary>
        /// The label font family is a window field with notification.
        /// </summary>
        public FontFamily FontFamilyLbl
        {
            get { return fontFamilyLbl; }
            set { fontFamilyLbl = value;  OnPropertyChanged("FontFamilyLbl"); }
        }
        /// <summary>
        /// These single-brush properties have no setter, so nothing here raises a change for them.
        /// Bindings see the field value at the time they read it.
        /// </summary>
        public SolidColorBrush BackgroundWindow
        {
            get { return colorBkgWindow; }
        }
        public SolidColorBrush BackgroundPassiveBtn
        {
            get { return colorBkgPassBtn; }
        }
        public SolidColorBrush ForegroundPassiveBtn
        {
            get { return colorFrgPassBtn; }
        }
        public SolidColorBrush BackgroundActiveLbl
        {
            get { return colorBkgActLbl; }
        }
        public SolidColorBrush ForegroundActiveLbl
        {
            get { return colorFrgActLbl; }
        }
        public SolidColorBrush BackgroundPassiveLbl
        {
            get { return colorBkgPassLbl; }
        }
        public SolidColorBrush ForegroundPassiveLbl
        {
            get { return colorFrgPassLbl; }
        }
        /// <summary>
        /// The consumption foreground is a brush array that notifies only when the whole array is
        /// replaced.
        /// </summary>
        public SolidColorBrush[] ForegroundConsumptionLbl
        {
            get { return colorFrgConsumption; }
            set
            {
                colorFrgConsumption = value;
                OnPropertyChanged("ForegroundConsumptionLbl");
            }
        }

        /// <summary>
        /// The panel and extender total-consumption brushes are separate single brushes, each with
        /// its own notification.
        /// </summary>
        public SolidColorBrush ForegroundConsumptionLblTotalPan
        {
            get { return _colorFrgConsumptionTotalPan; }
            set
            {
                _colorFrgConsumptionTotalPan = value;
                OnPropertyChanged("ForegroundConsumptionLblTotalPan");
            }
        }
        public SolidColorBrush ForegroundConsumptionLblTotalExt
        {
            get { return _colorFrgConsumptionTotalExt; }
            set
            {
                _colorFrgConsumptionTotalExt = value;
                OnPropertyChanged("ForegroundConsumptionLblTotalExt");
            }
        }

        /// <summary>
        /// The panel and extender battery-capacity brushes follow the same store-and-notify
        /// pattern.
        /// </summary>
        public SolidColorBrush ForegroundBattCapPan
        {
            get { return _colorFrgBattCapPan; }
            set
            {
                _colorFrgBattCapPan = value;
                OnPropertyChanged("ForegroundBattCapPan");
            }
        }
        public SolidColorBrush ForegroundBattCapExt
        {
            get { return _colorFrgBattCapExt; }
            set
            {
                _colorFrgBattCapExt = value;
                OnPropertyChanged("ForegroundBattCapExt");
            }
        }
        /// <summary>
        /// The background and foreground brush arrays for the all-devices labels both notify on
        /// whole-array replacement.
        /// </summary>
        public SolidColorBrush[] BackgroundAllDevicesLbl
        {
            get { return colorBkgAllDevicesLbl; }
            set
            {
                colorBkgAllDevicesLbl = value;
                OnPropertyChanged("BackgroundAllDevicesLbl");
            }
        }
        public SolidColorBrush[] ForegroundAllDevicesLbl
        {
            get { return colorFrgAllDevicesLbl; }
            set
            {
                colorFrgAllDevicesLbl = value;
                OnPropertyChanged("ForegroundAllDevicesLbl");
            }
        }   
        /// <summary>
        /// The text box colours are read-only, like the window and passive button brushes above.
        /// </summary>
        public SolidColorBrush BackgroundActiveTxtb
        {
            get { return colorBkgActTxtb; }
        }
        public SolidColorBrush ForegroundActiveTxtb
        {
            get { return colorFrgActTxtb; }
        }
        public SolidColorBrush BackgroundPassiveTxtb
        {
            get { return colorBkgPassTxtb; }
        }
        public SolidColorBrush ForegroundPassiveTxtb
        {
            get { return colorFrgPassTxtb; }
        }  

        #endregion

        /// <summary>
        /// Reads the button's Tag as an integer and, when it fits inside activeCattegory, makes
        /// that index the only true flag. It returns the parsed index even when the index is out of
        /// range and the flags were left unchanged.
        /// </summary>
        private int tagToIndex(Button button)
        {
            int index = 0;
            // Tag.ToString() is called without a null check, so the button must have a Tag. On a
            // failed parse, TryParse leaves index at 0.
            if (int.TryParse(button.Tag.ToString(), out index))
            {
                // Indices at or beyond the array length skip the flag update but are still
                // returned to the caller.
                if (index < activeCattegory.Length)
                {
                    activeCattegory[index] = true;

                    // Every other flag is cleared, so only one category stays active.
                    for (int k = 0; k < activeCattegory.Length; k++)
                    {
                        if(k != index)
                        {
                            activeCattegory[k] = false;
                        }
                    }
                }
            }
            else
            {
                // The message and caption come from application resources msg_NumberConvert and
                // cap_Error. After the box closes, the method returns 0.
                MessageBox.Show(((Application.Current.Resources["msg_NumberConvert"])).ToString(), ((Application.Current.Resources["cap_Error"])).ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // On a bad Tag this is 0, which callers treat as the first category or device.
            return index;
        }
        /// <summary>
        /// Returns the index of the first true flag. If none is true, or the array is empty, it
        /// returns 0, the same as when flag 0 is set.
        /// </summary>
        private int getActiveCategory(bool[] cat)
        {
            int activeIndex = 0;
            for (int i = 0; i < cat.Length; i++)
            {
                // The break stops at the first match. For flags {false, true, true}, the result is
                // 1.
                if (cat[i] == true)
                {
                    activeIndex = i;
                    break;
                }
            }
            return activeIndex;
        }
        /// <summary>
        /// Sets flag idx and clears every other one. If idx is outside the array, all flags end up
        /// false.
        /// </summary>
        private void setActiveCategory(int idx ,ref bool[] cat)
        {

            // Each element is written, so no earlier flag survives the call.
            for (int i = 0; i < cat.Length; i++)
            {
                if (i == idx)
                {
                    cat[i] = true;
                }
                else
                {
                    cat[i] = false;
                }
            }
        }
        /// <summary>
        /// Switches the main category: styles the clicked button as active, updates the category
        /// label, restores the previous button's passive look, places UserContent1 for the chosen
        /// category, and refreshes results.
        /// </summary>
        private void setActiveButton(Button button)
        {
            button.Background = colorBkgActBtn;
            button.Foreground = colorFrgActBtn;
            
            // Titles are re-read from application resources on each click, so the label reflects
            // whatever resource values are loaded at that moment.
            buttonTitles[0] = (Application.Current.Resources["cap_Devices"]).ToString();
            buttonTitles[1] = (Application.Current.Resources["cap_LoopLength"]).ToString();
            buttonTitles[2] = (Application.Current.Resources["cap_CrossSection"]).ToString();
            buttonTitles[3] = (Application.Current.Resources["cap_Battery"]).ToString();

            LblCategory.Content = buttonTitles[tagToIndex(button)];

            // The previous button is restyled only when it differs, so clicking the active button
            // again keeps it highlighted. It must be non-null before the first call.
            if (button != btnPrev_Category)
            {
                btnPrev_Category.Background = colorBkgPassBtn;
                btnPrev_Category.Foreground = colorFrgPassBtn;
                btnPrev_Category = button;
            }
            // The index decides both the layout and whether the device buttons are shown.
            int categoryIndex = tagToIndex(button);
            // Category 0 keeps the device button strip visible. In the collapsed window, content
            // goes to row 2 spanning columns 1–2, leaving column 0 free.
            if (categoryIndex == 0)
            {
                // The grid position is changed only when the window is not expanded; the expanded
                // layout is left as it is.
                if (!mainWinExpanded)
                {
                    UserContent1.SetValue(Grid.RowProperty, 2);
                    UserContent1.SetValue(Grid.RowSpanProperty, 1);
                    UserContent1.SetValue(Grid.ColumnProperty, 1);
                    UserContent1.SetValue(Grid.ColumnSpanProperty, 2);
                }
                StpanButtonsDevices.Visibility = Visibility.Visible;

            }
            else
            {
                if (!mainWinExpanded)
                {
                    // Index 3, whose title comes from cap_Battery, spans rows 1–3. Other non-zero
                    // categories take row 2 only.
                    if (categoryIndex == 3)
                    {
                        UserContent1.SetValue(Grid.RowProperty, 1);
                        UserContent1.SetValue(Grid.RowSpanProperty, 3);
                    }
                    else
                    {
                        UserContent1.SetValue(Grid.RowProperty, 2);
                        UserContent1.SetValue(Grid.RowSpanProperty, 1);
                    }
                    // Non-device categories use all three columns, since the device button strip
                    // is collapsed.
                    UserContent1.SetValue(Grid.ColumnProperty, 0);
                    UserContent1.SetValue(Grid.ColumnSpanProperty, 3);
                }
                StpanButtonsDevices.Visibility = Visibility.Collapsed;
            }

            // The consumption panel is hidden only when the category equals the battery button's
            // own Tag. That Tag must parse as an int or int.Parse throws.
            StpanConsumptions.Visibility = categoryIndex == int.Parse(BtnBattery.Tag.ToString()) ? Visibility.Collapsed : Visibility.Visible;

            // Results are recomputed for the chosen loop after every category switch.
            DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);

            // For PanelType 0, row 3 becomes 95 and the consumption row 30, whether or not the
            // window is expanded.
            if(AllDevices.PanelType == 0)
            {
                var row3GridLengthConverter = new GridLengthConverter();
                GridLength row3height = (GridLength)row3GridLengthConverter.ConvertFromString("95");
                GridLength row5height = (GridLength)row3GridLengthConverter.ConvertFromString("30");
                Row3.Height = row3height;
                RowLoopsConsumption.Height = row5height;
            }

            else
            {
                // For other panel types, the rows become 65 and 30, but only in the collapsed
                // window.
                if (!mainWinExpanded)
                { 
                    var row3GridLengthConverter = new GridLengthConverter();
                    GridLength row3height = (GridLength)row3GridLengthConverter.ConvertFromString("65");
                    GridLength row5height = (GridLength)row3GridLengthConverter.ConvertFromString("30");
                    Row3.Height = row3height;
                    RowLoopsConsumption.Height = row5height;
                }

            }

        }
        /// <summary>
        /// Switches the device group shown in UserContent1. Each group's view models are created on
        /// first use and reused afterwards. For groups with a full variant, mainWinExpanded picks
        /// between the compact and full view model.
        /// </summary>
        private void setActiveButton_Devices(Button button)
        {
            button.Background = colorBkgActBtn;
            button.Foreground = colorFrgActBtn;

            // Same previous-button pattern as the category switch, using btnPrev_Device, which
            // must already be set.
            if (btnPrev_Device != button)
            {
                btnPrev_Device.Background = colorBkgPassBtn;
                btnPrev_Device.Foreground = colorFrgPassBtn;
                btnPrev_Device = button;
            }
            // tagToIndex also marks activeCattegory if the tag falls within its length; only the
            // returned index is used here.
            int deviceIndex = tagToIndex(button);
            // Tags 11–14 select a device group. Any other value leaves the current DataContext in
            // place but still refreshes results below.
            if (deviceIndex == 11)
            {
                // Both the compact and full view models are created on the first visit, so later
                // switches between window sizes find both ready.
                if (vmDevDet == null)
                    vmDevDet = new LoopCalc.ViewModels.ViewModelDevDetectors();

                if (vmFull_Det == null)
                    vmFull_Det = new LoopCalc.ViewModels.ViewModelDevDetectorsFull();

                // The expanded window gets the full view model and the collapsed window the
                // compact one. The same state is kept because the instances persist.
                if (mainWinExpanded)
                {
                    UserContent1.DataContext = vmFull_Det;
                }
                else
                {
                    UserContent1.DataContext = vmDevDet;
                }
            }
            else if (deviceIndex == 12)
            {
                // Group 12 follows the same lazy pair creation and selection as group 11.
                if (vmDevMod == null)
                {
                    vmDevMod = new LoopCalc.ViewModels.ViewModelDevModules();
                }
                if (vmFull_Mod == null)
                {
                    vmFull_Mod = new LoopCalc.ViewModels.ViewModelDevModulesFull();
                }

                if (mainWinExpanded)
                {
                    UserContent1.DataContext = vmFull_Mod;
                }
                else
                {
                    UserContent1.DataContext = vmDevMod;
                }
            }
            else if (deviceIndex == 13)
            {
                // Group 13 has a single view model used in both window sizes.
                if (vmDevAcc == null)
                {
                    vmDevAcc = new LoopCalc.ViewModels.ViewModelDevAccessories();
                }

                UserContent1.DataContext = vmDevAcc;          
            }
            else if (deviceIndex == 14)
            {
                // Group 14 again keeps a compact and a full view model and picks by
                // mainWinExpanded.
                if (vmDevSnd == null)
                {
                    vmDevSnd = new LoopCalc.ViewModels.ViewModelDevSounders();
                }
                if (vmFull_Snd == null)
                {
                    vmFull_Snd = new LoopCalc.ViewModels.ViewModelDevSoundersFull();
                }
                
                if (mainWinExpanded)
                {
                    UserContent1.DataContext = vmFull_Snd;
                }
                else
                {
                    UserContent1.DataContext = vmDevSnd;
                }
                
            }
            // Results are refreshed after every device switch, including for tags outside 11–14.
            DisplayCalcResults(AllDevices.LoopChoosen , AllDevices.LoopChoosenOut);
        }
    }
}
