/*
 * Holds the display state for the loop calculation screen, mostly as strings in arrays of eight
 * loops. This covers device counters, consumptions, tone types, cable lengths, cross sections,
 * text-box brushes, tooltip flags and panel selection. The constructor runs InitDisplayHardware
 * with the panel type from MainWindow.AllDevices, and the same method resets the whole state for
 * another panel. InitValuesLoopLengths resets only the four length texts of one loop and is called
 * from that reset for every loop. Defaults come from MainWindow's zero formats, brushes and font
 * weight. One field initializer reads an application resource when the object is created.
 */
using System;
using System.Windows;
using System.Windows.Media;

using LoopCalc.Models;
using static LoopCalc.MainWindow;

namespace LoopCalc.ViewModels
{
    public class ViewModelLoopCalc
    {
        internal string displayMaxNumberDevices;
        /// <summary>
        /// Eight-slot arrays are indexed by loop, written by the integer values
        /// ModelHardware.Loops.L1 through L8.
        /// </summary>
        internal string[] displayDetectorsCount = new string[8]; 
        internal string[] displayModulesCount = new string[8]; 
        internal string[] displayAccessoriesCount = new string[8]; 
        internal string[] displaySoundersCount = new string[8]; 
        internal string[] displayAllDevicesCount = new string[8];
        /// <summary>
        /// Nine slots: eight per loop plus a last one, which InitDisplayHardware resets separately
        /// through Length - 1.
        /// </summary>
        internal string[] displayConsumptionLoop = new string[9]; 
        internal string _displayConsumptionTotalPan;
        internal string _displayConsumptionTotalExt;
        /// <summary>
        /// Each loop's tone type is stored as the integer value of a ModelSounder.ToneTypes member
        /// in text form, not as its name.
        /// </summary>
        internal string[] displayToneType = new string[8];
        /// <summary>
        /// The inner arrays of these per-loop counters are created by InitDisplayHardware: 10 slots
        /// for detectors, 22 for modules, 4 for accessories and 32 for sounders. Each is paired
        /// with foreground and background brush arrays of the same size.
        /// </summary>
        internal string[][] displayDetectorCounter = new string[8][];
        internal string[][] displayModuleCounter = new string[8][];
        internal string[][] displayAccessoryCounter = new string[8][];
        internal string[][] displaySounderCounter = new string[8][];
        internal SolidColorBrush[][] foregroundColorDet = new SolidColorBrush[8][];
        internal SolidColorBrush[][] foregroundColorMod = new SolidColorBrush[8][];
        internal SolidColorBrush[][] foregroundColorAcc = new SolidColorBrush[8][];
        internal SolidColorBrush[][] foregroundColorSnd = new SolidColorBrush[8][];
        internal SolidColorBrush[][] backgroundColorDet = new SolidColorBrush[8][];
        internal SolidColorBrush[][] backgroundColorMod = new SolidColorBrush[8][];
        internal SolidColorBrush[][] backgroundColorAcc = new SolidColorBrush[8][];
        internal SolidColorBrush[][] backgroundColorSnd = new SolidColorBrush[8][];
        internal SolidColorBrush[] foregroundColorTT = new SolidColorBrush[8];
        internal SolidColorBrush[] backgroundColorTT = new SolidColorBrush[8];
        internal FontWeight[] fontWeightTT = new FontWeight[8];
        /// <summary>
        /// The D1, D2, S1 and S2 length texts reset through InitValuesLoopLengths, while
        /// displayLoopLenInput and the cross-section texts reset directly in InitDisplayHardware.
        /// </summary>
        internal string[] displayLoopLenInput = new string[8];
        internal string[] displayLoopLenD1 = new string[8];
        internal string[] displayLoopLenD2 = new string[8];
        internal string[] displayLoopLenS1 = new string[8];
        internal string[] displayLoopLenS2 = new string[8];
        internal string[] displayCrossSecInput = new string[8];
        internal string[] displayCrossSecD1 = new string[8];
        internal string[] displayCrossSecD2 = new string[8];
        internal string[] displayCrossSecS1 = new string[8];
        internal string[] displayCrossSecS2 = new string[8];
        internal bool overrideModeCS;
        internal bool _explicitMimicTooltipVisibility;
        internal bool _explicitToneTypeTooltipVisibility;
        internal bool _explicitWEATooltipVisibility;
        internal bool _explicitDPWEATooltipVisibility;
        internal string _displayInputNr;
        internal string _displayClassNr;
        /// <summary>
        /// Inner sizes come from ModelCable.Distances.GroupsLength for lengths and from
        /// ModelCable.CrossSection.Types for cross sections.
        /// </summary>
        internal SolidColorBrush[][] foregroundColorLL = new SolidColorBrush[8][];
        internal SolidColorBrush[][] backgroundColorLL = new SolidColorBrush[8][];
        internal SolidColorBrush[][] foregroundColorCS = new SolidColorBrush[8][];
        internal SolidColorBrush[][] backgroundColorCS = new SolidColorBrush[8][];
        internal string[] displayCableLenTo1stDeviceA = new string[8];
        internal string[] displayCableLenTo1stDeviceB = new string[8];
           
        /// <summary>
        /// Each loop starts as "39" after a reset, since 39d.ToString() produces no decimal part.
        /// </summary>
        internal string[] displayRc = new string[8];
        internal string displayHamenuWidth = "0";
             
        /// <summary>
        /// One slot per name in ModelHardware.Panels; a reset puts bool.TrueString only at the
        /// active panel's index.
        /// </summary>
        internal string[] displaySelectedPanel = new string[Enum.GetNames(typeof(ModelHardware.Panels)).Length];
        /// <summary>
        /// Every loop is set to -1 by a reset.
        /// </summary>
        internal int[] _displayCsRcOnFocus = new int[8];
        internal string[] _displayCsRcCalcStarter = new string[8];
        internal int[] _displayTextboxBorder = new int[8];
        /// <summary>
        /// Inner arrays are sized by InputCount.WL_EXPANDER.
        /// </summary>
        internal bool[][] _displayTooltips_Below = new bool[8][];
        internal bool[][] _displayTooltips_Above = new bool[8][];
        /// <summary>
        /// Reads the tt_Expand resource from the running application as the object is created. A
        /// missing key yields null and ToString then throws, so the resource must be available
        /// before construction.
        /// </summary>
        internal string _displayTooltip_ToggleWin = App.Current.Resources["tt_Expand"].ToString();
        internal string _displayImgToggleWindow = "/Images/expand_window";
        /// <summary>
        /// This and the selected-panel flags keep boolean states as "True" or "False" text.
        /// </summary>
        internal string _hamenuCompact = bool.TrueString;
        internal string _displayImgHamenu = "/Images/hamenu_open";

        /// <summary>
        /// Field initializers run before this body, so every outer array exists when
        /// InitDisplayHardware fills it for MainWindow.AllDevices.PanelType.
        /// </summary>
        public ViewModelLoopCalc()
        {
            InitDisplayHardware(MainWindow.AllDevices.PanelType);
        }
        /// <summary>
        /// Integer codes for the input kinds, numbered 0 to 11 without gaps.
        /// </summary>
        public const int INPUT_DETECTORS = 0;
        public const int INPUT_MODULES = 1;
        public const int INPUT_ACCESSORIES = 2;
        public const int INPUT_SOUNDERS = 3;
        public const int INPUT_CROSSSECTION = 4;
        public const int INPUT_LOOPLENGTH = 5;
        public const int INPUT_TONETYPE = 6;
        public const int INPUT_BATTERY = 7;
        public const int INPUT_PERIPHERY = 8;
        public const int INPUT_WL_EXPANDER_DEV = 9;
        public const int INPUT_WEA_SETUP = 10;
        public const int INPUT_BATT_CAPACITY = 11;

        /// <summary>
        /// Zeros only the D1, D2, S1 and S2 length texts of one loop; loopNr must be 0 to 7, and
        /// the input text and colours are left as they are.
        /// </summary>
        public void InitValuesLoopLengths(int loopNr)
        {                
                displayLoopLenD1[loopNr] = MainWindow.ZERO_INT_FORMAT;
                displayLoopLenD2[loopNr] = MainWindow.ZERO_INT_FORMAT;

                displayLoopLenS1[loopNr] = MainWindow.ZERO_INT_FORMAT;
                displayLoopLenS2[loopNr] = MainWindow.ZERO_INT_FORMAT;
        }
        /// <summary>
        /// Resets all display state for the given panel index. Inner arrays are allocated anew on
        /// each call, so references kept to earlier ones stop following the display. Allocation
        /// runs over each outer Length, while filling uses L1 to L8, which must fall within 0 to 7.
        /// </summary>
        public void InitDisplayHardware(int activePanel)
        {
            for (int loop = 0; loop < displayDetectorCounter.Length; loop++)
            {
                displayDetectorCounter[loop] = new string[10];
                foregroundColorDet[loop] = new SolidColorBrush[10];
                backgroundColorDet[loop] = new SolidColorBrush[10];
            }

            for (int loop = (int)ModelHardware.Loops.L1; loop <= (int)ModelHardware.Loops.L8; loop++)
            {
                for (int dev = 0; dev < 10; dev++)
                {
                    displayDetectorCounter[loop][dev] = MainWindow.ZERO_INT_FORMAT;
                    foregroundColorDet[loop][dev] = MainWindow.colorFrgPassTxtb;
                    backgroundColorDet[loop][dev] = MainWindow.colorBkgPassTxtb;
                }
            }

            for (int loop = 0; loop < displayModuleCounter.Length; loop++)
            {
                displayModuleCounter[loop] = new string[22];
                foregroundColorMod[loop] = new SolidColorBrush[22];
                backgroundColorMod[loop] = new SolidColorBrush[22];
            }

            for (int loop = (int)ModelHardware.Loops.L1; loop <= (int)ModelHardware.Loops.L8; loop++)
            {
                for (int dev = 0; dev < 22; dev++)
                {
                    displayModuleCounter[loop][dev] = MainWindow.ZERO_INT_FORMAT;
                    foregroundColorMod[loop][dev] = MainWindow.colorFrgPassTxtb;
                    backgroundColorMod[loop][dev] = MainWindow.colorBkgPassTxtb;
                }
            }

            for (int loop = 0; loop < displayAccessoryCounter.Length; loop++)
            {
                displayAccessoryCounter[loop] = new string[4];
                foregroundColorAcc[loop] = new SolidColorBrush[4];
                backgroundColorAcc[loop] = new SolidColorBrush[4];
            }

            for (int loop = (int)ModelHardware.Loops.L1; loop <= (int)ModelHardware.Loops.L8; loop++)
            {
                for (int dev = 0; dev < 4; dev++)
                {
                    displayAccessoryCounter[loop][dev] = MainWindow.ZERO_INT_FORMAT;
                    foregroundColorAcc[loop][dev] = MainWindow.colorFrgPassTxtb;
                    backgroundColorAcc[loop][dev] = MainWindow.colorBkgPassTxtb;
                }
            }

            for (int loop = 0; loop < displaySounderCounter.Length; loop++)
            {
                displaySounderCounter[loop] = new string[32];
                foregroundColorSnd[loop] = new SolidColorBrush[32];
                backgroundColorSnd[loop] = new SolidColorBrush[32];
            }

            for (int loop = (int)ModelHardware.Loops.L1; loop <= (int)ModelHardware.Loops.L8; loop++)
            {
                for (int dev = 0; dev < 32; dev++)
                {
                    displaySounderCounter[loop][dev] = MainWindow.ZERO_INT_FORMAT;
                    foregroundColorSnd[loop][dev] = MainWindow.colorFrgPassTxtb;
                    backgroundColorSnd[loop][dev] = MainWindow.colorBkgPassTxtb;
                }
            }

            for (int loop = (int)ModelHardware.Loops.L1; loop <= (int)ModelHardware.Loops.L8; loop++)
            {
                foregroundColorTT[loop] = MainWindow.colorFrgDefaultTT;
                backgroundColorTT[loop] = MainWindow.colorBkgDefaultTT;
                fontWeightTT[loop] = MainWindow.fontWeightThick;

                displayDetectorsCount[loop] = MainWindow.ZERO_INT_FORMAT;
                displayModulesCount[loop] = MainWindow.ZERO_INT_FORMAT;
                displayAccessoriesCount[loop] = MainWindow.ZERO_INT_FORMAT;
                displaySoundersCount[loop] = MainWindow.ZERO_INT_FORMAT;
                displayAllDevicesCount[loop] = MainWindow.ZERO_INT_FORMAT;

                displayConsumptionLoop[loop] = MainWindow.ZERO_DOUBLE_FORMAT;

                displayToneType[loop] = ((int)ModelSounder.ToneTypes.Pulses).ToString();
            }

            _explicitMimicTooltipVisibility = false;
            _explicitToneTypeTooltipVisibility = false;
            _explicitWEATooltipVisibility = false;
            _explicitDPWEATooltipVisibility = false;


            // The ninth consumption slot lies outside the L1 to L8 loop above, so it is reset here
            // together with the panel and extender totals.
            displayConsumptionLoop[displayConsumptionLoop.Length - 1] = MainWindow.ZERO_DOUBLE_FORMAT;
            _displayConsumptionTotalPan = MainWindow.ZERO_DOUBLE_FORMAT;
            _displayConsumptionTotalExt = MainWindow.ZERO_DOUBLE_FORMAT;

            for (int colors = 0; colors < foregroundColorLL.Length; colors++)
            {
                foregroundColorLL[colors] = new SolidColorBrush[(int)ModelCable.Distances.GroupsLength];
                backgroundColorLL[colors] = new SolidColorBrush[(int)ModelCable.Distances.GroupsLength];
            }

            for (int colors = 0; colors < foregroundColorCS.Length; colors++)
            {
                foregroundColorCS[colors] = new SolidColorBrush[(int)ModelCable.CrossSection.Types];
                backgroundColorCS[colors] = new SolidColorBrush[(int)ModelCable.CrossSection.Types];
            }

            for (int loop = (int)ModelHardware.Loops.L1; loop <= (int)ModelHardware.Loops.L8; loop++)
            {
                displayLoopLenInput[loop] = MainWindow.ZERO_INT_FORMAT;

                // Index 0 is set first because the loop below copies its brush into every group
                // from SEC_TO_D2 up to GroupsLength - 1. As a result, those slots share the same
                // brush objects.
                foregroundColorLL[loop][0] = MainWindow.colorFrgPassTxtb;
                backgroundColorLL[loop][0] = MainWindow.colorBkgPassTxtb;

                // Both cable lengths to the first device start at "10".
                displayCableLenTo1stDeviceA[loop] = (10).ToString();
                displayCableLenTo1stDeviceB[loop] = (10).ToString();
                
                for (int grp = (int)ModelCable.Distances.SEC_TO_D2; grp < (int)ModelCable.Distances.GroupsLength; grp++)
                {
                    foregroundColorLL[loop][grp] = foregroundColorLL[loop][0];
                    backgroundColorLL[loop][grp] = backgroundColorLL[loop][0];
                }

                displayCrossSecD1[loop] = MainWindow.ZERO_CROSS_FORMAT;
                displayCrossSecD2[loop] = MainWindow.ZERO_CROSS_FORMAT;
                displayCrossSecS1[loop] = MainWindow.ZERO_CROSS_FORMAT;
                displayCrossSecS2[loop] = MainWindow.ZERO_CROSS_FORMAT;
                displayCrossSecInput[loop] = MainWindow.ZERO_CROSS_FORMAT;
                
                displayRc[loop] = 39d.ToString();

                _displayTextboxBorder[loop] = 0;

                _displayCsRcOnFocus[loop] = -1;

                for (int cs = 0; cs < foregroundColorCS[loop].Length; cs++)
                {
                    foregroundColorCS[loop][cs] = MainWindow.colorFrgPassTxtb;
                    backgroundColorCS[loop][cs] = MainWindow.colorBkgPassTxtb;
                }
            }

            // The maximum device count comes from ModelHardware.DevNumb and does not depend on
            // activePanel.
            displayMaxNumberDevices = (ModelHardware.DevNumb).ToString();
            overrideModeCS = false;

            // Runs after the per-loop block, so each loop's four length texts are zeroed through
            // the single-loop reset and its calc starter text becomes "1".
            for (int loop = (int)ModelHardware.Loops.L1; loop <= (int)ModelHardware.Loops.L8; loop++)
            {
                InitValuesLoopLengths(loop);
                _displayCsRcCalcStarter[loop] = "1";
            }

            // Marks only the entry whose index equals activePanel. For example, with three panel
            // names and activePanel 1, the array becomes False, True, False. An activePanel
            // outside the range leaves every entry False.
            for (int panels = 0; panels < Enum.GetNames(typeof(ModelHardware.Panels)).Length; panels++)
            {
                if (panels == activePanel)
                    displaySelectedPanel[panels] = bool.TrueString;
                else
                    displaySelectedPanel[panels] = bool.FalseString;
            }
            _displayInputNr = "1";
            _displayClassNr = "0";

            for (int loop = (int)ModelHardware.Loops.L1; loop <= (int)ModelHardware.Loops.L8; loop++)
            {
                // New bool arrays start all false, so the assignments below keep that value. Each
                // InputCount index used there must be less than WL_EXPANDER, or the write throws.
                _displayTooltips_Below[loop] = new bool[(int)ModelHardware.InputCount.WL_EXPANDER];
                _displayTooltips_Above[loop] = new bool[(int)ModelHardware.InputCount.WL_EXPANDER];

            }

            //Tooltips init
            for (int loop = (int)ModelHardware.Loops.L1; loop <= (int)ModelHardware.Loops.L8; loop++)
            {
                _displayTooltips_Below[loop][(int)ModelHardware.InputCount.DETECTORS] = false;
                _displayTooltips_Above[loop][(int)ModelHardware.InputCount.DETECTORS] = false;

                _displayTooltips_Below[loop][(int)ModelHardware.InputCount.MODULES] = false;
                _displayTooltips_Above[loop][(int)ModelHardware.InputCount.MODULES] = false;

                _displayTooltips_Below[loop][(int)ModelHardware.InputCount.ACCESSORIES] = false;
                _displayTooltips_Above[loop][(int)ModelHardware.InputCount.ACCESSORIES] = false;

                _displayTooltips_Below[loop][(int)ModelHardware.InputCount.SOUNDERS] = false;
                _displayTooltips_Above[loop][(int)ModelHardware.InputCount.SOUNDERS] = false;

                _displayTooltips_Below[loop][(int)ModelHardware.InputCount.CROSSSECTION] = false;
                _displayTooltips_Above[loop][(int)ModelHardware.InputCount.CROSSSECTION] = false;

                _displayTooltips_Below[loop][(int)ModelHardware.InputCount.LOOPLENGTH] = false;
                _displayTooltips_Above[loop][(int)ModelHardware.InputCount.LOOPLENGTH] = false;

                _displayTooltips_Below[loop][(int)ModelHardware.InputCount.CLASS] = false;
                _displayTooltips_Above[loop][(int)ModelHardware.InputCount.CLASS] = false;
            }

        }

    }
}
