/*
 * Holds the display state of the battery and periphery view as strings, brushes, flags and
 * opacities. These sit in fixed-size arrays indexed by periphery kind, battery input, loop, WEA
 * group and distance. The constructor fills them through InitDisplayHardwareBatt for the panel
 * type stored in MainWindow.AllDevices. The same method can be called again to reset everything
 * for another panel. Defaults come from MainWindow's brushes and zero formats, from
 * MainWindow.AllDevices and from ModelHardware's per-panel tables. A reset also writes
 * ModelHardware.CalcResultBatt, which is shared state outside this class.
 */
using LoopCalc.Models;
using System.Windows.Media;
using System.Windows.Interop;
using static LoopCalc.MainWindow;

namespace LoopCalc.ViewModels
{
    public class ViewModelBattery
    {
        /// <summary>
        /// Eleven slots per periphery kind, filled with the passive text-box brushes on each reset;
        /// _displayPeripheryCounter and _explicitPerTooltipVisibility use the same indexing.
        /// </summary>
        internal SolidColorBrush[] foregroundColorPer = new SolidColorBrush[11];
        internal SolidColorBrush[] backgroundColorPer = new SolidColorBrush[11];
        /// <summary>
        /// Three slots, matching displayInputsBattery and the three rows of BATTERY_MIN_DEF_MAXES;
        /// unlike the periphery boxes, these start with the active text-box brushes.
        /// </summary>
        internal SolidColorBrush[] foregroundColorBat = new SolidColorBrush[3];
        internal SolidColorBrush[] backgroundColorBat = new SolidColorBrush[3];
        internal string[] _displayPeripheryCounter = new string[11];
        internal bool _explicitAccumTypeTooltipVisibility;
        internal bool[] _explicitPerTooltipVisibility = new bool[11];
        internal bool[] _explicitBatTooltipVisibility = new bool[3];
        internal string _displayRealBacklight;
        internal string[] displayInputsBattery = new string[3];
        internal string displayLoopChoosen;
        internal bool[] displayLoopControllers = new bool[8];
        internal SolidColorBrush[] _displayLoopCalcError = new SolidColorBrush[8];
        internal double leftArrowOpacity = .1;
        internal double rightArrowOpacity = 1;
        /// <summary>
        /// Two-slot arrays in this group are indexed by ModelBattery.Distances DIRECT and SWITCHED,
        /// and a reset sets both slots to the integer zero format.
        /// </summary>
        internal string[] _displayAccumCap = new string[2];
        internal string[] _displayAccumCapPS = new string[2];
        internal string[] _displayAccumCapPSx1 = new string[2];
        internal string[] displayCalcCapacity = new string[2];
        internal string[] displayBattModules = new string[2];
        internal string[] displayAccumPS72 = new string[2];
        /// <summary>
        /// Null until InitDisplayHardwareBatt builds it from the panel index, which the constructor
        /// does; each later call replaces the whole array.
        /// </summary>
        internal string[] displayPeripheryArrMax;
        /// <summary>
        /// Column 0 of each row of BATTERY_MIN_DEF_MAXES, and below column 2, converted to text
        /// once at construction; a reset leaves both arrays untouched.
        /// </summary>
        internal string[] _displayBatArrMin = new string[]
        {
            ModelHardware.BATTERY_MIN_DEF_MAXES[0, 0].ToString(),
            ModelHardware.BATTERY_MIN_DEF_MAXES[1, 0].ToString(),
            ModelHardware.BATTERY_MIN_DEF_MAXES[2, 0].ToString()
        };
        internal string[] _displayBatArrMax = new string[]
        {
            ModelHardware.BATTERY_MIN_DEF_MAXES[0, 2].ToString(),
            ModelHardware.BATTERY_MIN_DEF_MAXES[1, 2].ToString(),
            ModelHardware.BATTERY_MIN_DEF_MAXES[2, 2].ToString(), 
        };
        internal string[] displayCountersSumForLoop = new string[8];
        /// <summary>
        /// Outer arrays get one slot per ModelHardware.Loops.Number, but their two-slot inner
        /// arrays are created only in InitDisplayHardwareBatt, so they hold nulls until it runs.
        /// </summary>
        internal string[][] _displayDevPerWEACounter = new string[(int)ModelHardware.Loops.Number][];
        internal SolidColorBrush[][] _foreColorDevPerWEA = new SolidColorBrush[(int)ModelHardware.Loops.Number][];
        internal SolidColorBrush[][] _backColorDevPerWEA = new SolidColorBrush[(int)ModelHardware.Loops.Number][];
        internal bool[][] _visibilityDevPerWEA = new bool[(int)ModelHardware.Loops.Number][];
        internal string displayAccumCapacity;
        internal double _displayPanelMinBatteryCapacity = default;
        internal double _displayExtenderMinBatteryCapacity = default;
        internal string _displayMaxWEA;
        internal string _displayMaxDevPerWEA;

        public ViewModelBattery()
        {
            InitDisplayHardwareBatt(MainWindow.AllDevices.PanelType);
        }

        /// <summary>
        /// Resets every display value for the given panel index. activePanel indexes MAX_Fire_R_P,
        /// MAX_SND, MAX_plus24V_panel and MAX_FireZones, so it must be in range for each. Writes
        /// use enum integer values, so L1 through L8 must fall within the eight-entry arrays.
        /// </summary>
        public void InitDisplayHardwareBatt(int activePanel)
        {
            //Hardware GUI input limits
            #region Initializate display values and colors
            for (int loop = 0; loop < foregroundColorPer.Length; loop++)
            {
                foregroundColorPer[loop] = MainWindow.colorFrgPassTxtb;
                backgroundColorPer[loop] = MainWindow.colorBkgPassTxtb;
            }

            for (int grp = 0; grp < foregroundColorBat.Length; grp++)
            {
                foregroundColorBat[grp] = MainWindow.colorFrgActTxtb;
                backgroundColorBat[grp] = MainWindow.colorBkgActTxtb;
            }

            //WEA setup
            for (int i = 0; i < _displayDevPerWEACounter.Length; i++)
            {
                // New inner arrays are created on every call, so a reference kept to an earlier
                // inner array no longer follows the display.
                _foreColorDevPerWEA[i] = new SolidColorBrush[2];
                _backColorDevPerWEA[i] = new SolidColorBrush[2];
                _displayDevPerWEACounter[i] = new string[2];
                _visibilityDevPerWEA[i] = new bool[2];
            }

            for (int loop = (int)ModelHardware.Loops.L1; loop <= (int)ModelHardware.Loops.L8; loop++)
            {
                for (int grp = (int)ModelHardware.WeaGroups.WEA_1; grp <= (int)ModelHardware.WeaGroups.WEA_2; grp++)
                {
                    _foreColorDevPerWEA[loop][grp] = MainWindow.colorFrgPassTxtb;
                    _backColorDevPerWEA[loop][grp] = MainWindow.colorBkgPassTxtb;
                    _displayDevPerWEACounter[loop][grp] = MainWindow.ZERO_INT_FORMAT;
                    _visibilityDevPerWEA[loop][grp] = false;                    
                }
            }

            // Periphery kinds whose value is below Fire_Relay show a decimal zero, the rest an
            // integer zero; Peripheries.Number must not exceed the eleven slots.
            for (int per = 0; per < (int)ModelPeriphery.Peripheries.Number; per++)
            {
                if (per < (int)ModelPeriphery.Peripheries.Fire_Relay)
                    _displayPeripheryCounter[per] = MainWindow.ZERO_DOUBLE_FORMAT;
                else
                    _displayPeripheryCounter[per] = MainWindow.ZERO_INT_FORMAT;
                _explicitPerTooltipVisibility[per] = false;
            }

            // Copies entries 0 to 2 of AllDevices.InputsBattery as text, so that array needs at
            // least three entries; entry 1 is also copied to _displayRealBacklight below.
            for (int ctr = 0; ctr < displayInputsBattery.Length; ctr++)
            {
                displayInputsBattery[ctr] = MainWindow.AllDevices.InputsBattery[ctr].ToString();
                _explicitBatTooltipVisibility[ctr] = false;
            }
            _explicitAccumTypeTooltipVisibility = false;

            _displayRealBacklight = MainWindow.AllDevices.InputsBattery[1].ToString();

            _displayAccumCap[(int)ModelBattery.Distances.DIRECT] = _displayAccumCap[(int)ModelBattery.Distances.SWITCHED] = MainWindow.ZERO_INT_FORMAT;

            _displayAccumCapPS[(int)ModelBattery.Distances.DIRECT] = _displayAccumCapPS[(int)ModelBattery.Distances.SWITCHED] = MainWindow.ZERO_INT_FORMAT;

            _displayAccumCapPSx1[(int)ModelBattery.Distances.DIRECT] = _displayAccumCapPSx1[(int)ModelBattery.Distances.SWITCHED] = MainWindow.ZERO_INT_FORMAT;

            displayCalcCapacity[(int)ModelBattery.Distances.DIRECT] = displayCalcCapacity[(int)ModelBattery.Distances.SWITCHED] = MainWindow.ZERO_INT_FORMAT;

            displayBattModules[(int)ModelBattery.Distances.DIRECT] = displayBattModules[(int)ModelBattery.Distances.SWITCHED] = MainWindow.ZERO_INT_FORMAT;
            
            displayAccumPS72[(int)ModelBattery.Distances.DIRECT] = displayAccumPS72[(int)ModelBattery.Distances.SWITCHED] = MainWindow.ZERO_INT_FORMAT;

            leftArrowOpacity = 0.10;
            rightArrowOpacity = 1.00;

            for (int loop = 0; loop < displayCountersSumForLoop.Length; loop++)
            {
                displayCountersSumForLoop[loop] = MainWindow.ZERO_INT_FORMAT;
            }

            displayLoopChoosen = MainWindow.AllDevices.LoopChoosen.ToString();

            for (int loop = (int)ModelHardware.Loops.L1; loop <= (int)ModelHardware.Loops.L8; loop++)
            {
                displayLoopControllers[loop] = false;
                _displayLoopCalcError[loop] = Brushes.Transparent;
            }

            displayAccumCapacity = 17.ToString();

            // Both minimum capacities restart at zero. The array built next has seven entries:
            // four from panel-indexed tables and three fixed values, in source order.
            _displayPanelMinBatteryCapacity = 0;
            _displayExtenderMinBatteryCapacity = 0;

            //Hardware input recalc
            displayPeripheryArrMax = new string[]
            {
                ModelHardware.MAX_Fire_R_P[activePanel].ToString(),
                ModelHardware.MAX_SND[activePanel].ToString(),
                ModelHardware.MAX_plus24V_panel[activePanel].ToString(),
                0.5.ToString(),
                4.ToString(),
                ModelHardware.MAX_FireZones[activePanel].ToString(),
                1.ToString(),
            };
            _displayMaxWEA = MainWindow.AllDevices.MaxWEA.ToString();
            _displayMaxDevPerWEA = MainWindow.AllDevices.MaxDevPerWEA.ToString();

            // Writes shared state on ModelHardware, so building or resetting this view model also
            // marks the battery calculation as not yet done.
            ModelHardware.CalcResultBatt = (int)ModelHardware.CalcResults.NoCalcDone;
            #endregion
        }
    }
}
