/*
 * Sets up the main window and switches between loop views. The constructor fills in colours,
 * default strings and models, builds the XAML tree, points the "previous" button fields at their
 * default controls, and runs Init for a starting panel. After that it prepares the hamenu timer
 * and fills the language menu. Init pushes the panel's hardware setup into the model and both view
 * models, returns to the home view, copies the view-model display values into the window's bound
 * properties, and runs the loop and battery calculations. setActiveButton_Loops handles every loop
 * or periphery selection, and LanguageChanged keeps the language menu's check marks in step with
 * App.Language.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LoopCalc.Constants;
using LoopCalc.Models;
using LoopCalc.ViewModels;

namespace LoopCalc
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region METHODS

        /// <summary>
        /// Makes the given loop button (tag 0–7) or the periphery button (tag 8) the active one. It
        /// recolours the buttons, pages the loop scroller on narrow windows, sets the grid row
        /// heights, stores the chosen loop and re-runs the result checks. A null button does
        /// nothing, and a tag that does not parse as an int shows an error box and changes nothing.
        /// </summary>
        private void setActiveButton_Loops(Button button)
        {
            if (button == null)
                return;
            int loopNr = 0;
            if (!int.TryParse(button.Tag.ToString(), out loopNr))
            {
                MessageBox.Show(Application.Current.Resources["msg_NumberConvert"].ToString(), Application.Current.Resources["cap_Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The previous loop button is dimmed before the new one is highlighted, so selecting
            // the already active button still ends highlighted.
            btnPrev_Loop.Background = colorBkgPassBtn;
            btnPrev_Loop.Foreground = colorFrgPassBtn;
            button.Background = colorBkgActBtn;
            button.Foreground = colorFrgActBtn;
            // The offset comes from lastRealLoopBtn, which still holds the loop shown before this
            // call, because it is only updated near the end of this method. GoToHome sets it
            // beforehand so the scroller lands on loop 1's page.
            double H_offset = lastRealLoopBtn / 4 * SCROLL_PAGE_LOOPS;
            // Scrolling by code only happens when the selection did not come from a real
            // loop-button click and the window is no wider than the swap threshold (901 in the
            // constructor).
            if (!realLoopBtnClick && ActualWidth <= MAINWIN_MINWIDTH_SWAP_ARROWFUNC)
            {
                this.ScrollViewerLoops.ScrollToHorizontalOffset(H_offset);
                // The page number is one-based: an offset of 0 gives page 1, and an offset of one
                // full SCROLL_PAGE_LOOPS gives page 2.
                ScrollLoopsPage = (((int)H_offset) / SCROLL_PAGE_LOOPS) + 1;
                MakeArrowsTooltips(ScrollLoopsPage);
                // The left arrow is dimmed to 0.25 opacity at offset 0, and the right arrow is
                // dimmed once the offset reaches Max_H_offset, to mark the ends of the scroll
                // range.
                if (H_offset > 0)
                    LeftScrollArrow.Opacity = 1;
                else
                    LeftScrollArrow.Opacity = 0.25;
                if (H_offset < Max_H_offset)
                    RightScrollArrow.Opacity = 1;
                else
                    RightScrollArrow.Opacity = 0.25;
            }
            // Tag 8 stands for the periphery view rather than a loop. The category button becomes
            // passive and the content area is bound to the periphery view model.
            if (loopNr == 8)
            {
                btnPrev_Category.Background = colorBkgPassBtn;
                btnPrev_Category.Foreground = colorFrgPassBtn;
                LblCategory.Content = Application.Current.Resources["cap_Periphery"].ToString();
                // In the non-expanded layout the user content is moved to grid row 2 and spans all
                // three columns. In the expanded layout its placement is left unchanged.
                if (!mainWinExpanded)
                {
                    UserContent1.SetValue(Grid.RowProperty, 2);
                    UserContent1.SetValue(Grid.RowSpanProperty, 1);
                    UserContent1.SetValue(Grid.ColumnProperty, 0);
                    UserContent1.SetValue(Grid.ColumnSpanProperty, 3);
                }
                // The periphery view model is created once, on first use, and then reused, so its
                // state persists between visits to this view.
                if (vmBattPeriphery == null)
                    vmBattPeriphery = new ViewModelBattPeriphery();
                UserContent1.DataContext = vmBattPeriphery;
                StpanConsumptions.Visibility = Visibility.Visible;
                // For panel type 0 the row heights are always set. For any other panel type they
                // are only set when the window is not expanded, so expanded layouts keep whatever
                // heights they already have. In the periphery view the loop-consumption row is
                // collapsed to 0.
                if (AllDevices.PanelType == 0)
                {
                    GridLengthConverter gridLengthConverter = new GridLengthConverter();
                    // GridLengthConverter turns "65" into a pixel GridLength of 65. The same
                    // pattern gives 35, 95 and 30 in the other branches.
                    GridLength gridLength1 = (GridLength)gridLengthConverter.ConvertFromString("65");
                    GridLength gridLength2 = (GridLength)gridLengthConverter.ConvertFromString("0");
                    Row3.Height = gridLength1;
                    RowLoopsConsumption.Height = gridLength2;
                }
                else if (!mainWinExpanded)
                {
                    GridLengthConverter gridLengthConverter = new GridLengthConverter();
                    GridLength gridLength1 = (GridLength)gridLengthConverter.ConvertFromString("35");
                    GridLength gridLength2 = (GridLength)gridLengthConverter.ConvertFromString("0");
                    Row3.Height = gridLength1;
                    RowLoopsConsumption.Height = gridLength2;
                }
            }
            else
            {
                // For a real loop the category button is shown active and the periphery button
                // passive. The consumption row gets a height of 30 next to the larger Row3 height.
                btnPrev_Category.Background = colorBkgActBtn;
                btnPrev_Category.Foreground = colorFrgActBtn;
                BtnPeriphery.Background = colorBkgPassBtn;
                BtnPeriphery.Foreground = colorFrgPassBtn;
                StpanConsumptions.Visibility = Visibility.Visible;
                if (AllDevices.PanelType == 0)
                {
                    GridLengthConverter gridLengthConverter = new GridLengthConverter();
                    GridLength gridLength1 = (GridLength)gridLengthConverter.ConvertFromString("95");
                    GridLength gridLength2 = (GridLength)gridLengthConverter.ConvertFromString("30");
                    Row3.Height = gridLength1;
                    RowLoopsConsumption.Height = gridLength2;
                }
                else if (!mainWinExpanded)
                {
                    GridLengthConverter gridLengthConverter = new GridLengthConverter();
                    GridLength gridLength1 = (GridLength)gridLengthConverter.ConvertFromString("65");
                    GridLength gridLength2 = (GridLength)gridLengthConverter.ConvertFromString("30");
                    Row3.Height = gridLength1;
                    RowLoopsConsumption.Height = gridLength2;
                }
            }
            // lastRealLoopBtn also takes the value 8 for periphery, so the next scroll offset is
            // computed from that button.
            lastRealLoopBtn = loopNr;
            // The chosen loop indexes are only updated for tags below 8. In the periphery view the
            // calculations below keep running on the last real loop that was chosen.
            if (loopNr < 8)
                AllDevices.LoopChoosen = loopNr;
            if (loopNr < 8)
                AllDevices.LoopChoosenOut = loopNr;
            ObjViewModelBattery.displayLoopChoosen = AllDevices.LoopChoosen.ToString();
            DisplayLoopChoosen = ObjViewModelBattery.displayLoopChoosen;
            if (!btnPrev_Loop.Equals(button))
                btnPrev_Loop = button;
            // Results are shown for the chosen loop before the checks below run against that same
            // loop's inputs.
            DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);
            // A positive cross-section input for the loop makes the check use the cross-section
            // counter and value. Otherwise it uses the resistance counter and the Rc input. Either
            // way the check runs once for the D1 detonator counter and once for D2.
            if (AllDevices.CrossSecInput[AllDevices.LoopChoosen] > 0)
            {
                ObjViewLineFull.CheckResult_LL(this, (int)DataContract.EquivalLengthCounterIndex.CrossSecCounter, AllDevices.CrossSecInput[AllDevices.LoopChoosen], (int)DataContract.DetonatorCounterIndex.DetonatorCounter_D1, true, AllDevices.LoopChoosen);
                ObjViewLineFull.CheckResult_LL(this, (int)DataContract.EquivalLengthCounterIndex.CrossSecCounter, AllDevices.CrossSecInput[AllDevices.LoopChoosen], (int)DataContract.DetonatorCounterIndex.DetonatorCounter_D2, true, AllDevices.LoopChoosen);
            }
            else
            {
                ObjViewLineFull.CheckResult_LL(this, (int)DataContract.EquivalLengthCounterIndex.ResistanceCounter, AllDevices.RcInput[AllDevices.LoopChoosen], (int)DataContract.DetonatorCounterIndex.DetonatorCounter_D1, true, AllDevices.LoopChoosen);
                ObjViewLineFull.CheckResult_LL(this, (int)DataContract.EquivalLengthCounterIndex.ResistanceCounter, AllDevices.RcInput[AllDevices.LoopChoosen], (int)DataContract.DetonatorCounterIndex.DetonatorCounter_D2, true, AllDevices.LoopChoosen);
            }
            // The CS check always uses the loop's length input, again once for each of the D1 and
            // D2 counters.
            ObjViewLineFull.CheckResult_CS(this, AllDevices.LoopLenInput[AllDevices.LoopChoosen], (int)DataContract.DetonatorCounterIndex.DetonatorCounter_D1, true, AllDevices.LoopChoosen);
            ObjViewLineFull.CheckResult_CS(this, AllDevices.LoopLenInput[AllDevices.LoopChoosen], (int)DataContract.DetonatorCounterIndex.DetonatorCounter_D2, true, AllDevices.LoopChoosen);
        }

        /// <summary>
        /// Copies the four loop-length display strings (D1, D2, S1, S2) from the loop-calc view
        /// model into the window's bound properties. The loopNr argument does not affect which
        /// values are read.
        /// </summary>
        public void InitDisplaysLoopLengths(int loopNr)
        {
            DisplayLoopLenD1 = ObjViewModelLoopCalc.displayLoopLenD1;
            DisplayLoopLenD2 = ObjViewModelLoopCalc.displayLoopLenD2;
            DisplayLoopLenS1 = ObjViewModelLoopCalc.displayLoopLenS1;
            DisplayLoopLenS2 = ObjViewModelLoopCalc.displayLoopLenS2;
        }

        /// <summary>
        /// Resets the UI to the Devices category with Detectors selected and loop 1 active. Its
        /// order matters: lastRealLoopBtn is set to loop 1's tag and realLoopBtnClick cleared
        /// before the loop switch, so that on narrow windows the scroller moves to loop 1's page.
        /// </summary>
        public void GoToHome()
        {
            setActiveButton(BtnDevices);
            setActiveButton_Devices(BtnDetectors);
            // Unlike setActiveButton_Loops, this uses int.Parse, so a non-numeric tag on BtnLoop1
            // throws instead of showing a message.
            lastRealLoopBtn = int.Parse(BtnLoop1.Tag.ToString());
            realLoopBtnClick = false;
            setActiveButton_Loops(BtnLoop1);
            // Runs the Devices click handler directly, with the current category button as the
            // sender and no event args.
            this.BtnDevices_Click(btnPrev_Category, null);
        }

        /// <summary>
        /// Rebuilds the whole window state for one panel. The order matters: panel selection,
        /// hardware init and both view-model inits come first, so that the display values copied
        /// afterwards belong to the new panel. If bosec_reset is true, the BOSEC checkbox and flags
        /// keep their current values.
        /// </summary>
        private void Init(bool bosec_reset, int activePanel)
        {
            selectPanel(activePanel);
            AllDevices.InitHardware(activePanel);
            ObjViewModelLoopCalc.InitDisplayHardware(activePanel);
            ObjViewModelBattery.InitDisplayHardwareBatt(activePanel);
            // When a reset of BOSEC is requested and the checkbox exists, it is unchecked. That
            // false value is then copied into ModelHardware, into the field and into the bound
            // property, so all three agree.
            if (ChbBOSEC != null && !bosec_reset)
            {
                ChbBOSEC.SetValue(ToggleButton.IsCheckedProperty, false);
                ModelHardware.BOSEC_variant = (bool)ChbBOSEC.IsChecked;
                this.bosec = ModelHardware.BOSEC_variant;
                this.Bosec = this.bosec;
            }

            // The home view is set up before the display copies below, so the loop chosen there
            // decides which loop's values are shown.
            this.GoToHome();
            DisplayDetectorCounter = ObjViewModelLoopCalc.displayDetectorCounter;
            ForegroundColorDet = ObjViewModelLoopCalc.foregroundColorDet;
            BackgroundColorDet = ObjViewModelLoopCalc.backgroundColorDet;
            DisplayModuleCounter = ObjViewModelLoopCalc.displayModuleCounter;
            ForegroundColorMod = ObjViewModelLoopCalc.foregroundColorMod;
            BackgroundColorMod = ObjViewModelLoopCalc.backgroundColorMod;
            DisplayAccessoryCounter = ObjViewModelLoopCalc.displayAccessoryCounter;
            ForegroundColorAcc = ObjViewModelLoopCalc.foregroundColorAcc;
            BackgroundColorAcc = ObjViewModelLoopCalc.backgroundColorAcc;
            DisplaySounderCounter = ObjViewModelLoopCalc.displaySounderCounter;
            ForegroundColorSnd = ObjViewModelLoopCalc.foregroundColorSnd;
            BackgroundColorSnd = ObjViewModelLoopCalc.backgroundColorSnd;
            ForegroundColorTT = ObjViewModelLoopCalc.foregroundColorTT;
            BackgroundColorTT  = ObjViewModelLoopCalc.backgroundColorTT;
            FontWeightTT = ObjViewModelLoopCalc.fontWeightTT;
            DisplayDetectorsCount = ObjViewModelLoopCalc.displayDetectorsCount;
            DisplayModulesCount = ObjViewModelLoopCalc.displayModulesCount;
            DisplayAccessoriesCount = ObjViewModelLoopCalc.displayAccessoriesCount;
            DisplaySoundersCount = ObjViewModelLoopCalc.displaySoundersCount;
            DisplayAllDevicesCount = ObjViewModelLoopCalc.displayAllDevicesCount;
            DisplayToneType = ObjViewModelLoopCalc.displayToneType;

            ForegroundColorLL = ObjViewModelLoopCalc.foregroundColorLL;
            BackgroundColorLL = ObjViewModelLoopCalc.backgroundColorLL;
            ForegroundColorCS = ObjViewModelLoopCalc.foregroundColorCS;
            BackgroundColorCS = ObjViewModelLoopCalc.backgroundColorCS;

            DisplayConsumptionLoop = ObjViewModelLoopCalc.displayConsumptionLoop;
            DisplayConsumptionTotalPan = ObjViewModelLoopCalc._displayConsumptionTotalPan;
            DisplayConsumptionTotalExt = ObjViewModelLoopCalc._displayConsumptionTotalExt;
            DisplayLoopLenInput = ObjViewModelLoopCalc.displayLoopLenInput;
            DisplayCrossSecD1 = ObjViewModelLoopCalc.displayCrossSecD1;
            DisplayCrossSecD2 = ObjViewModelLoopCalc.displayCrossSecD2;
            DisplayCrossSecS1 = ObjViewModelLoopCalc.displayCrossSecS1;
            DisplayCrossSecS2 = ObjViewModelLoopCalc.displayCrossSecS2;
            DisplayCrossSecInput = ObjViewModelLoopCalc.displayCrossSecInput;
            InitDisplaysLoopLengths(AllDevices.LoopChoosenOut);
            
            // The flag icon path uses the first two characters of the current language's IETF tag,
            // so "de-DE" gives "Images/Flags/de". The tag must have at least two characters.
            displayLangIcon = "Images/Flags/" + App.Language.IetfLanguageTag.Substring(0, 2);
            
            DisplayLangIcon = displayLangIcon;
            DisplayRc = ObjViewModelLoopCalc.displayRc;
            DisplayCsRcCalcStarter = ObjViewModelLoopCalc._displayCsRcCalcStarter;
            DisplayInputNr = ObjViewModelLoopCalc._displayInputNr;
            DisplayClassNr = ObjViewModelLoopCalc._displayClassNr;
            DisplayTextboxBorder = ObjViewModelLoopCalc._displayTextboxBorder;
            DisplayTooltips_Below = ObjViewModelLoopCalc._displayTooltips_Below;
            DisplayTooltips_Above = ObjViewModelLoopCalc._displayTooltips_Above;
            DisplayTooltipsStringsMax_Inputs = _displayTooltipsStringsMax_Inputs;

            // Consumption label colours and the all-devices label colours are reset for each of
            // the eight loops.
            for (int i = 0; i < 8; i++)
            {
                colorFrgConsumption[i] = colorFrgConsumptionLbl;
                colorFrgAllDevicesLbl[i] = colorFrgActBtn;
                colorBkgAllDevicesLbl[i] = colorBkgActLbl;
            }
            _colorFrgConsumptionTotalPan = colorFrgConsumptionLbl;
            _colorFrgConsumptionTotalExt = colorFrgConsumptionLbl;
            _colorFrgBattCapPan = colorFrgResult;
            _colorFrgBattCapExt = colorFrgResult;
            ForegroundConsumptionLbl = colorFrgConsumption;
            ForegroundConsumptionLblTotalPan = _colorFrgConsumptionTotalPan;
            ForegroundConsumptionLblTotalExt = _colorFrgConsumptionTotalExt;
            ForegroundBattCapPan = _colorFrgBattCapPan;
            ForegroundBattCapExt = _colorFrgBattCapExt;
            // DisplayTooltipsStringsMax TabsTextPrev
            for (int tabsTextIndex = 0; tabsTextIndex < TabsTextPrev.Length; tabsTextIndex++)
            {
                TabsTextPrev[tabsTextIndex] = ZERO_INT_FORMAT;
            }
            TabsTextPrev[AllDevices.MiscIndex.WirePolyIndex] = ZERO_CROSS_FORMAT;
            TabsTextPrev[AllDevices.MiscIndex.DetWEACounterIndex] = 27.ToString();
            TabsTextPrev[AllDevices.MiscIndex.AccumCapacityIndex] = ZERO_DOUBLE_FORMAT;
            DisplayLoopChoosen = ObjViewModelBattery.displayLoopChoosen;
            // The per-entry copies below use fixed counts: 8 loop sums, one entry per periphery
            // kind up to Peripheries.Number, and 3 battery entries. The WEA colour loop is bounded
            // by the length of the view model's source array.
            for (int i = 0; i < 8; i++)
                DisplayCountersSumForLoop[i] = ObjViewModelBattery.displayCountersSumForLoop[i];
            for (int i = 0; i < (int)ModelPeriphery.Peripheries.Number; i++)
            {
                ForegroundColorPer[i] = ObjViewModelBattery.foregroundColorPer[i];
                BackgroundColorPer[i] = ObjViewModelBattery.backgroundColorPer[i];
            }
            for (int i = 0; i < 3; i++)
            {
                ForegroundColorBat[i] = ObjViewModelBattery.foregroundColorBat[i];
                BackgroundColorBat[i] = ObjViewModelBattery.backgroundColorBat[i];
            }
            DisplayPeripheryCounter = ObjViewModelBattery._displayPeripheryCounter;
            ExplicitPerTooltipVisibility = ObjViewModelBattery._explicitPerTooltipVisibility;
            ExplicitBatTooltipVisibility = ObjViewModelBattery._explicitBatTooltipVisibility;
            ExplicitAccumTypeTooltipVisibility = ObjViewModelBattery._explicitAccumTypeTooltipVisibility;
            ExplicitMimicTooltipVisibility = ObjViewModelLoopCalc._explicitMimicTooltipVisibility;
            ExplicitWEATooltipVisibility = ObjViewModelLoopCalc._explicitWEATooltipVisibility;
            ExplicitDPWEATooltipVisibility = ObjViewModelLoopCalc._explicitDPWEATooltipVisibility;
            DisplayInputsBattery = ObjViewModelBattery.displayInputsBattery;
            DisplayRealBacklight = ObjViewModelBattery._displayRealBacklight;
            DisplayMaxWEA = ObjViewModelBattery._displayMaxWEA;
            DisplayMaxDevPerWEA = ObjViewModelBattery._displayMaxDevPerWEA;
            DisplayDevPerWEACounter = ObjViewModelBattery._displayDevPerWEACounter;
            ExplicitDevPerWEAVisibility = ObjViewModelBattery._visibilityDevPerWEA;
            for (int i = 0; i < ObjViewModelBattery._foreColorDevPerWEA.Length; i++)
            {
                ForeColorDevPerWEA[i] = ObjViewModelBattery._foreColorDevPerWEA[i];
                BackColorDevPerWEA[i] = ObjViewModelBattery._backColorDevPerWEA[i];
            }
            DisplayAccumCap = ObjViewModelBattery._displayAccumCap;
            DisplayAccumCapPS = ObjViewModelBattery._displayAccumCapPS;
            DisplayAccumCapPSx1 = ObjViewModelBattery._displayAccumCapPSx1;
            DisplayCalcCapacity = ObjViewModelBattery.displayCalcCapacity;
            DisplayBattModules = ObjViewModelBattery.displayBattModules;
            DisplayAccumPS72 = ObjViewModelBattery.displayAccumPS72;
            DisplayAccumCapacity = ObjViewModelBattery.displayAccumCapacity;
            DisplayPanelMinBatteryCapacity = ObjViewModelBattery._displayPanelMinBatteryCapacity;
            DisplayExtenderMinBatteryCapacity = ObjViewModelBattery._displayExtenderMinBatteryCapacity;
            DisplayLoopControllers = ObjViewModelBattery.displayLoopControllers;
            DisplayLoopCalcError = ObjViewModelBattery._displayLoopCalcError;

            // An empty property name tells WPF bindings that every property on the window has
            // changed, so all the values assigned above are refreshed at once.
            OnPropertyChanged(String.Empty);

            // The loop calculation runs with -1 and "-1" for its last two arguments and its
            // results are shown first. The battery calculation follows and the results are shown
            // again, so the display reflects both.
            ObjModelLoopCalc.Calculate(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut, -1, (-1).ToString());
            DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);
            ObjModelBattCalc.Calculate();
            DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);
            DisplayProjVersion = _displayProjVersion;
            // A second blanket notification publishes the results of the calculations and the
            // project version.
            OnPropertyChanged(String.Empty);
        }

        #endregion
        #region CONSTRUCTOR

        /// <summary>
        /// The order of work is: fields and brushes, then models, then InitializeComponent, then
        /// the default previous buttons, then Init. Init needs the named controls and both models
        /// to exist. The hamenu and language menu are set up after Init.
        /// </summary>
        public MainWindow()
        {
            this.MAINWIN_MINWIDTH_SWAP_ARROWFUNC = 901;
            this.openHamenu = true;
            this.canCloseHamenu = true;
            this.Max_H_offset = SCROLL_PAGE_LOOPS_MAX;
            // Nine default texts for the tabs. Entry 5 is built with the OS decimal separator,
            // giving "0,00" or "0.00", and entry 6 is the same fixed 27 that Init writes.
            TabsTextPrev = new String[] { ZERO_INT_FORMAT,
                                          ZERO_INT_FORMAT,
                                          ZERO_INT_FORMAT,
                                          ZERO_INT_FORMAT,
                                          ZERO_INT_FORMAT,
                                          "0" + OS_DECIMAL_SEPARATOR_STR + "00",
                                          27.ToString(),
                                          ZERO_INT_FORMAT,
                                          ZERO_INT_FORMAT
                                        };
            this.ScrollLoopsPage = 1;
            this.ShowMessageBoxes = new bool[] { true, true, true, true, true, true, true };
            this.RightScrollArrow_ToolTipLast = ""; this.LeftScrollArrow_ToolTipLast = "";
            // These min/max strings are formatted with the current culture, so 0.05 becomes "0,05"
            // under a culture with a comma decimal separator.
            _displayCrossSecMax = new string[] { 0.05.ToString(), 2.5.ToString() };
            _displayRcMinMax = new string[] { 13.0.ToString(), 850.0.ToString() };
            _displayToneTypeMinMax = new string[] { 1.ToString(), 32.ToString() };
            _displayAccumCapacityMin = 7.ToString();
            _displayAccumCapacityMax = 23.ToString();
            this._displayCurrentPanel = new bool[3];
            this.displayLangIcon = "Images/Flags/" + App.Language.IetfLanguageTag.Substring(0, 2);
            this.buttonTitles = new String[] { Application.Current.Resources["cap_Devices"].ToString(), Application.Current.Resources["cap_LoopLength"].ToString(), Application.Current.Resources["cap_CrossSection"].ToString(), Application.Current.Resources["cap_Battery"].ToString() };
            this.activeCattegory = new bool[] { true, false, false };
            this.activeCattegoryBatt = new bool[] { true, false, false };
            this.activeRegimeBatt = new bool[] { true, false, false };
            this.buttonVisibilityDevices = new bool[] { true, true, true, true };
            fontFamilyLbl = new FontFamily("Arial");
            colorBkgWindow = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            colorBkgActBtn = new SolidColorBrush(Color.FromArgb(255, 214, 228, 255));
            colorFrgActBtn = new SolidColorBrush(Color.FromArgb(255, 51, 102, 204));
            colorBkgPassBtn = new SolidColorBrush(Color.FromArgb(255, 230, 230, 230));
            colorFrgPassBtn = new SolidColorBrush(Color.FromArgb(255, 88, 88, 88));

            colorBkgActLbl = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

            colorFrgActLbl = new SolidColorBrush(Color.FromArgb(255, 60, 60, 60));
            colorFrgConsumptionLbl = new SolidColorBrush(Color.FromArgb(255, 124, 124, 124));
            colorBkgPassLbl = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            colorFrgPassLbl = new SolidColorBrush(Color.FromArgb(255, 119, 255, 119));
            #region color resources initialisation

            colorBkgAllDevicesLbl = new SolidColorBrush[8];
            colorFrgAllDevicesLbl = new SolidColorBrush[8];
            colorFrgConsumption = new SolidColorBrush[8];
            _colorFrgConsumptionTotalPan = new SolidColorBrush(Color.FromArgb(255, 124, 124, 124));
            _colorFrgConsumptionTotalExt = new SolidColorBrush(Color.FromArgb(255, 124, 124, 124));
            colorFrgResult = Brushes.DeepSkyBlue;
            _colorFrgBattCapPan = Brushes.DeepSkyBlue;
            _colorFrgBattCapExt = Brushes.DeepSkyBlue;

            #endregion
            #region init data

            this.radbtnPrev = new RadioButton();
            this.tagPanel = "";
            this.tagBOSEC = "";
            _displayLoop = new String[] { "0", "1", "2", "3", "4", "5", "6", "7" };
            _displayProjVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            bravotroVersion = false;
            espVersion = false;
            this.BravotroVersion = bravotroVersion;
            this.ESPVersion = espVersion;

            #endregion ///init data

            // Both calculation models are created before InitializeComponent, so they already
            // exist when Init runs at the end of the constructor.
            ObjModelLoopCalc = new ModelLoopCalc();
            ObjModelBattCalc = new ModelBattCalc();
            InitializeComponent();
            AddHotKeys();
            // If no previous category button is set yet, it defaults to the Devices button. The
            // temporary new Button is replaced at once by the named control, and any exception is
            // shown in a message box instead of stopping construction.
            if (btnPrev_Category == null)
                try
                {
                    btnPrev_Category = new Button();
                    btnPrev_Category = BtnDevices;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Application.Current.Resources["lbl_Title"].ToString());
                }
            // The previous device button defaults to Detectors in the same way.
            if (btnPrev_Device == null)
                try
                {
                    btnPrev_Device = new Button();
                    btnPrev_Device = BtnDetectors;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Application.Current.Resources["lbl_Title"].ToString());
                }
            // The previous loop button defaults to loop 1. setActiveButton_Loops dereferences this
            // field, so it must be set before Init runs.
            if (btnPrev_Loop == null)
                try
                {
                    btnPrev_Loop = new Button();
                    btnPrev_Loop = BtnLoop1;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Application.Current.Resources["lbl_Title"].ToString());
                }
            // The starting panel is 1 when espVersion is set and 0 otherwise. BOSEC is reset
            // because false is passed.
            if (espVersion)
                Init(false, 1);
            else
                Init(false, 0);

            #region Hamenu_init

            this.hamenuTimer = new System.Windows.Threading.DispatcherTimer();
            // TimeSpan(long) counts 100-nanosecond ticks, so 9900 ticks is 0.99 ms between timer
            // ticks. The hamenu panel starts with width 0, that is collapsed.
            this.hamenuTimer.Interval = new TimeSpan(9900);
            this.hamenuTimer.Tick += new EventHandler(hamenuTimer_Tick);
            GridHamenuPanel.Width = 0;
            this.openHamenu = true;

            #endregion ///Hamenu_init

            this.mainWinExpanded = false;
            DisplayConsumptionLabels = lblConsumptionVisibility = Visibility.Visible;
            chbCompactHamenu = false;
            ChbCompactHamenu = chbCompactHamenu;

            // Subscribing here lets LanguageChanged re-sync the menu check marks whenever
            // App.Language changes.
            App.LanguageChanged += LanguageChanged;

            #region LanguageInit

            CultureInfo currLang = App.Language;

            //Add menu items
            menuLanguage.Items.Clear();

            // Adds one menu item per available language. Each item's Tag holds its CultureInfo,
            // which LanguageChanged later reads back.
            foreach (var lang in App.Languages)
            {
                var mi = new MenuItem();
                // The region part in parentheses is cut from the native name, together with the
                // space before it. For example, "Deutsch (Deutschland)" has '(' at index 8, so
                // Substring(0, 7) gives "Deutsch". A name that starts with '(' is left whole.
                if (lang.NativeName.IndexOf('(') > 0)
                    mi.Header = lang.NativeName.Substring(0, lang.NativeName.IndexOf('(') - 1);
                else
                    mi.Header = lang.NativeName;
                mi.Tag = lang;
                // The flag icon is looked up by the first two letters of the culture name,
                // relative to the application, and is shown at 15×15.
                mi.Icon = new Image()
                {
                    Source =
                            new BitmapImage(
                                new Uri(@"Images/Flags/" + lang.Name.Substring(0, 2), UriKind.Relative)),
                    Width = 15,
                    Height = 15
                };

                mi.IsChecked = lang.Equals(currLang);
                mi.Click += ChangeLanguageClick;
                menuLanguage.Items.Add(mi);
            }

            #endregion LanguageInit    
        }

        /// <summary>
        /// Checks the menu item whose CultureInfo tag equals App.Language and unchecks all the
        /// others. An item whose Tag is not a CultureInfo is simply unchecked.
        /// </summary>
        private void LanguageChanged(Object sender, EventArgs e)
        {
            CultureInfo currLang = App.Language;

            foreach (MenuItem mi in menuLanguage.Items)
            {
                var ci = mi.Tag as CultureInfo;
                mi.IsChecked = ci != null && ci.Equals(currLang);
            }
        }

        #endregion ///CONSTRUCTOR
    }
}
