using System;
using System.Globalization;
using System.Windows.Input;

namespace LoopCalc.Models
{
	/// <summary>
	/// The data behind MainWindow.AllDevices: the panel type, the device catalogue, the device
	/// counters and totals per loop, the cable, periphery and battery inputs, the results of the
	/// loop and battery calculations, the limits and the input checks. The only instance is
	/// created during MainWindow's static initialisation, before the view models, so the
	/// constructor must not touch MainWindow.
	/// </summary>
	public class ModelHardware
	{
		#region Nested types

		public struct _BattDebugValues
		{
			public string Name;
			public double Value;
		}

		/// <summary>
		/// Result of the loop calculation (ModelLoopCalc.CalcResults). 0 means no error, and
		/// AllCalcResults_Strings holds one resource key per value, so the values must stay
		/// contiguous from 0.
		/// </summary>
		public enum AllCalcResults
		{
			NO_ERROR = 0,
			ERROR_NO_DEVICES,
			ERROR_OVERLOAD,
			ERROR_HIGH_RESISTANCE,
			ERROR_RI_EXCEEDS_DETECTORS,
			ERROR_MIMIC_EXCEEDS_DEVICES,
			ERROR_DEVICES_TOO_MANY_HIGH_RES,
			ERROR_WEA_EXCEEDS_LIMIT,
			ERROR_DEV_PER_WEA_EXCEEDS_LIMIT,
			ERROR_SIDES_AB_EXCEEDS_LOOPLEN,
			ERROR_ALL_CS_ABOVE_MAX,
			ERROR_ALL_CS_BELOW_MIN,
			ERROR_INVALID_INPUT
		}

		/// <summary>
		/// CalcResultBatt below 0 means the battery is enough and 0 to 7 name the loop in fault;
		/// NoCalcDone marks a battery result that is not calculated yet.
		/// </summary>
		public enum CalcResults
		{
			NoCalcDone = 8
		}

		public enum Loops
		{
			L1 = 0,
			L2,
			L3,
			L4,
			L5,
			L6,
			L7,
			L8,
			Number
		}

		public enum WeaGroups
		{
			WEA_1 = 0,
			WEA_2 = 1
		}

		/// <summary>
		/// Panel types: 0 has 8 loops, 1 has 4 and 2 has 2 (PANEL_SIMPO).
		/// </summary>
		public enum Panels
		{
			IRIS8 = 0,
			IRIS4 = 1,
			SIMPO = 2
		}

		/// <summary>
		/// Input kinds of a loop, the slots of the tooltip flag arrays; WL_EXPANDER is their
		/// number.
		/// </summary>
		public enum InputCount
		{
			DETECTORS = 0,
			MODULES,
			ACCESSORIES,
			SOUNDERS,
			CROSSSECTION,
			LOOPLENGTH,
			CLASS,
			WL_EXPANDER
		}

		/// <summary>
		/// Slots of MainWindow.TabsTextPrev with their own zero text. They are read through the
		/// instance (AllDevices.MiscIndex.X), so they are instance members.
		/// </summary>
		public class MiscIndexes
		{
			public readonly int WirePolyIndex = 5;
			public readonly int DetWEACounterIndex = 6;
			public readonly int AccumCapacityIndex = 7;
		}

		#endregion

		#region Static limits and tables

		public const int PANEL_SIMPO = 2;

		public const int BATTERY_ON_DUTY = 0;
		public const int BATTERY_ON_DUTY_BACKLIGHT = 1;
		public const int BATTERY_ON_FIRE = 2;

		/// <summary>
		/// Battery times in hours; rows BATTERY_ON_* (standby, standby with backlight, fire),
		/// columns minimum, default, maximum. The numbers are assumptions.
		/// </summary>
		public static double[,] BATTERY_MIN_DEF_MAXES = new double[,] {
			{ 4.0, 24.0, 72.0 },
			{ 0.5, 1.0, 72.0 },
			{ 0.5, 0.5, 3.0 }
		};

		public static int CalcResultBatt = (int)CalcResults.NoCalcDone;

		public static bool BOSEC_variant = false;

		/// <summary>
		/// Longest loop, in m (assumption).
		/// </summary>
		public const int MAX_LOOPLEN_VALUE = 3000;

		/// <summary>
		/// Shortest loop per loop, in m; written by the loop calculation.
		/// </summary>
		public static double[] Min_LoopLen_Value = new double[8];

		// Text lengths of "2,50" (cross-section), "850,0" (Rc) and MAX_LOOPLEN_VALUE.
		public const int MAX_CS_TEXT_LENGTH = 4;
		public const int MAX_Rc_TEXT_LENGTH = 5;
		public const int MAX_LL_TEXT_LENGTH = 4;

		/// <summary>
		/// Devices per loop.
		/// </summary>
		public const int DevNumb = 250;

		// Panel output limits in A, by panel type (assumptions).
		public static double[] MAX_Fire_R_P = new double[] { 1.0, 1.0, 0.5 };
		public static double[] MAX_SND = new double[] { 1.0, 1.0, 0.5 };
		public static double[] MAX_plus24V_panel = new double[] { 1.0, 1.0, 0.5 };
		// The fire zones of each panel type, as in ModelBattCalc.FireZones_Pan.
		public static int[] MAX_FireZones = new int[] { 200, 96, 16 };
		// Extender output limit in A and relay limit, as the battery view model shows them.
		private const double MAX_Extender_Output = 0.5;
		private const int MAX_Fire_Relays = 4;
		private const int MAX_Redundant_Network = 1;

		// Defaults of the WEA limits; their product must not exceed DevNumb (assumption).
		private const int DEFAULT_MaxWEA = 10;
		private const int DEFAULT_MaxDevPerWEA = 25;

		// Defaults of the cable inputs per loop: lead-in cables in m, Rc in Ω/km.
		private const int DEFAULT_CableLenTo1stDevice = 10;
		private const double DEFAULT_RcInput = 39.0;

		// Entries written by ModelBattCalc.Calculate on the longest (non-SIMPO, 8-loop) path.
		private const int BATT_DEBUG_VALUES = 47;

		public static string Numbers = "0123456789";
		/// <summary>
		/// Characters of a number in a view's Tag ("3_1.5_2"). ',' is not one of them, so a Tag
		/// such as "5,0" splits into "5" and "0".
		/// </summary>
		public static string NumbersDecSymb = "0123456789.";

		private static readonly char DecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];

		#endregion

		#region Loop choice and panel

		public int PanelType;
		public int LoopChoosen;
		public int LoopChoosenOut;

		#endregion

		#region Device counters and totals

		public int[,] CounterDetectors;
		public int[,] CounterModules;
		public int[,] CounterAccessories;
		public int[,] CounterSounders;
		public int[,] CounterWEA;
		public int[,] CounterDevPerWEA;

		public int[] CountDetectors;
		public int[] CountModules;
		public int[] CountAccessories;
		public int[] CountSounders;
		public int[] CountAllDevices;
		public int[] CountDevPerWEA;
		public int CountAllWEA;

		#endregion

		#region Cable inputs and loop results

		public int[] LoopLenInput;
		public int[] CableLenTo1stDeviceA;
		public int[] CableLenTo1stDeviceB;
		public double[] CrossSecInput;
		public double[] RcInput;
		public int[] ToneType;

		public int[] LoopLenD1;
		public int[] LoopLenD2;
		public int[] LoopLenS1;
		public int[] LoopLenS2;
		public double[] CrossSecD1;
		public double[] CrossSecD2;
		public double[] CrossSecS1;
		public double[] CrossSecS2;
		/// <summary>
		/// Loop current in mA per loop; slot 8 is the periphery.
		/// </summary>
		public double[] Consumption;

		#endregion

		#region Periphery and battery

		public double[] AmpersPer;
		public int[] CounterPer;
		public double[,] PERIPHERY_MINIMAXES;

		public double[] InputsBattery;
		public int MaxWEA;
		public int MaxDevPerWEA;
		public bool[] LoopControllers;

		public double OneBattCapacity;
		public double[] AccumCap;
		public double[] AccumCapPS;
		public double[] AccumCapPSx1;
		public double[] BattCapacityCalc;
		public int[] BattModulesCalc;
		public int[] BattAccumPS72Calc;
		public double ConsumptionTotalPan;
		public double ConsumptionTotalExt;

		public _BattDebugValues[] BattDebugValues;

		public readonly MiscIndexes MiscIndex = new MiscIndexes();

		#endregion

		#region Device catalogue

		// Column 0 is the resource key of the device name; key + "_descr" is its description.
		// Columns 2 and 3 are the alarm and standby currents in mA; column 1 is not read. The
		// currents are assumptions.
		public string[,] ArrayDetectors = new string[,] {
			{ "det_T110",      "", mA(5), mA(0.3) },
			{ "det_T110_IS",   "", mA(5), mA(0.35) },
			{ "det_S130",      "", mA(5), mA(0.3) },
			{ "det_S130_IS",   "", mA(5), mA(0.35) },
			{ "det_M140",      "", mA(5), mA(0.35) },
			{ "det_M140_IS",   "", mA(5), mA(0.4) },
			{ "det_MCP150",    "", mA(5), mA(0.2) },
			{ "det_MCP150_IS", "", mA(5), mA(0.25) },
			{ "det_GAS_Det",   "", mA(10), mA(8) },
			// Remote indicator: its currents are added to those of the detector it is wired to.
			{ "det_FRI_FRL",   "", mA(5), mA(0) }
		};

		// Rows 10 to 13 count as detectors in the battery calculation, 18/19 are the WEA and
		// 20/21 the MIMIC modules.
		public string[,] ArrayModules = new string[,] {
			{ "mod_MIO22",       "", mA(6), mA(0.5) },
			{ "mod_MIO22_IS",    "", mA(6), mA(0.55) },
			{ "mod_MIO22Muo",    "", mA(6), mA(0.5) },
			{ "mod_MIO22Muo_IS", "", mA(6), mA(0.55) },
			{ "mod_MIO22Mmo",    "", mA(6), mA(0.5) },
			{ "mod_MIO22Mmo_IS", "", mA(6), mA(0.55) },
			{ "mod_MIO04",       "", mA(8), mA(0.5) },
			{ "mod_MIO04_IS",    "", mA(8), mA(0.55) },
			{ "mod_MIO40",       "", mA(3), mA(0.5) },
			{ "mod_MIO40_IS",    "", mA(3), mA(0.55) },
			{ "mod_MCzLP",       "", mA(20), mA(3) },
			{ "mod_MCzLP_IS",    "", mA(20), mA(3) },
			{ "mod_MCzEP",       "", mA(5), mA(0.5) },
			{ "mod_MCzEP_IS",    "", mA(5), mA(0.55) },
			{ "mod_MOUT",        "", mA(5), mA(0.5) },
			{ "mod_MOUT_IS",     "", mA(5), mA(0.55) },
			{ "mod_MOUT240",     "", mA(5), mA(0.5) },
			{ "mod_MOUT240_IS",  "", mA(5), mA(0.55) },
			{ "mod_WEA",         "", mA(10), mA(5) },
			{ "mod_WEA_IS",      "", mA(10), mA(5) },
			{ "mod_MIMIC",       "", mA(10), mA(1) },
			{ "mod_MIMIC_IS",    "", mA(10), mA(1) }
		};

		// Row 0 counts as a module and rows 2/3 as detectors in the battery calculation; row 1
		// is no loop device.
		public string[,] ArrayAccessories = new string[,] {
			{ "acc_MINP",   "", mA(3), mA(0.3) },
			{ "acc_MISO",   "", mA(0.1), mA(0.1) },
			{ "acc_MCD",    "", mA(5), mA(0.3) },
			{ "acc_MCD_RI", "", mA(5), mA(0.3) }
		};

		// Column 0 is the resource key, column 1 "LOW" for the low-volume variants, columns 3
		// and 4 the alarm and standby currents in mA, column 7 "1" for the rows that come in
		// pairs by tone type (even row tone Pulses, odd row any other tone; both carry the same
		// device). Columns 2, 5 and 6 are not read. The calculations read the currents of the
		// first row of each device family (rows 0, 4, ... 20 and 24, 26, ... 42), so a family
		// carries the same currents in all its rows. The currents are assumptions.
		public string[,] ArraySounders = new string[,] {
			{ "snd_WS_H",          "",    "", mA(10), mA(0.3),  "", "", "1" },
			{ "snd_WS_H",          "",    "", mA(10), mA(0.3),  "", "", "1" },
			{ "snd_WS_L",          "LOW", "", mA(10), mA(0.3),  "", "", "1" },
			{ "snd_WS_L",          "LOW", "", mA(10), mA(0.3),  "", "", "1" },
			{ "snd_WSIS_H",        "",    "", mA(10), mA(0.35), "", "", "1" },
			{ "snd_WSIS_H",        "",    "", mA(10), mA(0.35), "", "", "1" },
			{ "snd_WSIS_L",        "LOW", "", mA(10), mA(0.35), "", "", "1" },
			{ "snd_WSIS_L",        "LOW", "", mA(10), mA(0.35), "", "", "1" },
			{ "snd_WSOU_H",        "",    "", mA(10), mA(0.3),  "", "", "1" },
			{ "snd_WSOU_H",        "",    "", mA(10), mA(0.3),  "", "", "1" },
			{ "snd_WSOU_L",        "LOW", "", mA(10), mA(0.3),  "", "", "1" },
			{ "snd_WSOU_L",        "LOW", "", mA(10), mA(0.3),  "", "", "1" },
			{ "snd_WSOUIS_H",      "",    "", mA(10), mA(0.35), "", "", "1" },
			{ "snd_WSOUIS_H",      "",    "", mA(10), mA(0.35), "", "", "1" },
			{ "snd_WSOUIS_L",      "LOW", "", mA(10), mA(0.35), "", "", "1" },
			{ "snd_WSOUIS_L",      "LOW", "", mA(10), mA(0.35), "", "", "1" },
			{ "snd_WSST_H",        "",    "", mA(15), mA(0.3),  "", "", "1" },
			{ "snd_WSST_H",        "",    "", mA(15), mA(0.3),  "", "", "1" },
			{ "snd_WSST_L",        "LOW", "", mA(15), mA(0.3),  "", "", "1" },
			{ "snd_WSST_L",        "LOW", "", mA(15), mA(0.3),  "", "", "1" },
			{ "snd_WSSIS_H",       "",    "", mA(15), mA(0.35), "", "", "1" },
			{ "snd_WSSIS_H",       "",    "", mA(15), mA(0.35), "", "", "1" },
			{ "snd_WSSIS_L",       "LOW", "", mA(15), mA(0.35), "", "", "1" },
			{ "snd_WSSIS_L",       "LOW", "", mA(15), mA(0.35), "", "", "1" },
			{ "snd_BSOU_H",        "",    "", mA(8),  mA(0.3),  "", "", "0" },
			{ "snd_BSOU_L",        "LOW", "", mA(8),  mA(0.3),  "", "", "0" },
			{ "snd_BSOUIS_H",      "",    "", mA(8),  mA(0.35), "", "", "0" },
			{ "snd_BSOUIS_L",      "LOW", "", mA(8),  mA(0.35), "", "", "0" },
			{ "snd_BSST_H",        "",    "", mA(12), mA(0.3),  "", "", "0" },
			{ "snd_BSST_L",        "LOW", "", mA(12), mA(0.3),  "", "", "0" },
			{ "snd_BSSTIS_H",      "",    "", mA(12), mA(0.35), "", "", "0" },
			{ "snd_BSSTIS_L",      "LOW", "", mA(12), mA(0.35), "", "", "0" },
			{ "snd_CSST_H",        "",    "", mA(15), mA(0.3),  "", "", "0" },
			{ "snd_CSST_L",        "LOW", "", mA(15), mA(0.3),  "", "", "0" },
			{ "snd_CSST_IS_H",     "",    "", mA(15), mA(0.35), "", "", "0" },
			{ "snd_CSST_IS_L",     "LOW", "", mA(15), mA(0.35), "", "", "0" },
			{ "snd_CSOU_H",        "",    "", mA(10), mA(0.3),  "", "", "0" },
			{ "snd_CSOU_L",        "LOW", "", mA(10), mA(0.3),  "", "", "0" },
			{ "snd_CSOU_IS_H",     "",    "", mA(10), mA(0.35), "", "", "0" },
			{ "snd_CSOU_IS_L",     "LOW", "", mA(10), mA(0.35), "", "", "0" },
			{ "snd_CSOU_VAD_H",    "",    "", mA(15), mA(0.3),  "", "", "0" },
			{ "snd_CSOU_VAD_L",    "LOW", "", mA(15), mA(0.3),  "", "", "0" },
			{ "snd_CSOU_VAD_IS_H", "",    "", mA(15), mA(0.35), "", "", "0" },
			{ "snd_CSOU_VAD_IS_L", "LOW", "", mA(15), mA(0.35), "", "", "0" }
		};

		/// <summary>
		/// Resource key of the text for each AllCalcResults value, in the order of the enum.
		/// </summary>
		public string[] AllCalcResults_Strings = new string[] {
			"msg_OK",
			"msg_NoDevices",
			"msg_Overload",
			"msg_HighRes",
			"msg_RIexceeds",
			"msg_MIMICexceeds",
			"msg_ManyDev_HighRes",
			"msg_WEAexceeds",
			"msg_DevPerWEAexceeds",
			"msg_SidesABexceedLL",
			"msg_AllCSaboveMax",
			"msg_AllCSbelowMin",
			"msg_NumberConvert"
		};

		#endregion

		public ModelHardware()
		{
			CounterDetectors = new int[8, 10];
			CounterModules = new int[8, 22];
			CounterAccessories = new int[8, 4];
			CounterSounders = new int[8, 44];
			CounterWEA = new int[8, 2];
			CounterDevPerWEA = new int[8, 2];

			CountDetectors = new int[8];
			CountModules = new int[8];
			CountAccessories = new int[8];
			CountSounders = new int[8];
			CountAllDevices = new int[8];
			CountDevPerWEA = new int[8];

			LoopLenInput = new int[8];
			CableLenTo1stDeviceA = new int[8];
			CableLenTo1stDeviceB = new int[8];
			CrossSecInput = new double[8];
			RcInput = new double[8];
			ToneType = new int[8];

			LoopLenD1 = new int[8];
			LoopLenD2 = new int[8];
			LoopLenS1 = new int[8];
			LoopLenS2 = new int[8];
			CrossSecD1 = new double[8];
			CrossSecD2 = new double[8];
			CrossSecS1 = new double[8];
			CrossSecS2 = new double[8];
			Consumption = new double[9];

			AmpersPer = new double[8];
			CounterPer = new int[3];
			PERIPHERY_MINIMAXES = new double[(int)ModelPeriphery.Peripheries.Number, 2];

			InputsBattery = new double[3];
			LoopControllers = new bool[8];

			AccumCap = new double[2];
			AccumCapPS = new double[2];
			AccumCapPSx1 = new double[2];
			BattCapacityCalc = new double[2];
			BattModulesCalc = new int[2];
			BattAccumPS72Calc = new int[2];

			BattDebugValues = new _BattDebugValues[BATT_DEBUG_VALUES];

			PanelType = 0;
			InitHardware(PanelType);
		}

		#region Methods

		/// <summary>
		/// Current in mA as text in the current culture, so that Double.Parse reads it back.
		/// </summary>
		private static string mA(double value) {
			return value.ToString(CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Resets every counter, input and result to its default for the panel activePanel and
		/// sets the periphery limits of that panel. PanelType is set by the caller beforehand;
		/// BOSEC_variant is left alone.
		/// </summary>
		public void InitHardware(int activePanel) {
			LoopChoosen = 0;
			LoopChoosenOut = 0;

			Array.Clear(CounterDetectors, 0, CounterDetectors.Length);
			Array.Clear(CounterModules, 0, CounterModules.Length);
			Array.Clear(CounterAccessories, 0, CounterAccessories.Length);
			Array.Clear(CounterSounders, 0, CounterSounders.Length);
			Array.Clear(CounterWEA, 0, CounterWEA.Length);
			Array.Clear(CounterDevPerWEA, 0, CounterDevPerWEA.Length);

			Array.Clear(CountDetectors, 0, CountDetectors.Length);
			Array.Clear(CountModules, 0, CountModules.Length);
			Array.Clear(CountAccessories, 0, CountAccessories.Length);
			Array.Clear(CountSounders, 0, CountSounders.Length);
			Array.Clear(CountAllDevices, 0, CountAllDevices.Length);
			Array.Clear(CountDevPerWEA, 0, CountDevPerWEA.Length);
			CountAllWEA = 0;

			for (int loop = (int)Loops.L1; loop <= (int)Loops.L8; loop++) {
				LoopLenInput[loop] = 0;
				CableLenTo1stDeviceA[loop] = DEFAULT_CableLenTo1stDevice;
				CableLenTo1stDeviceB[loop] = DEFAULT_CableLenTo1stDevice;
				CrossSecInput[loop] = 0.0;
				RcInput[loop] = DEFAULT_RcInput;
				ToneType[loop] = (int)ModelSounder.ToneTypes.Pulses;
				Min_LoopLen_Value[loop] = 0.0;
				LoopControllers[loop] = false;
				InitLoopLengths(loop);
			}
			Array.Clear(CrossSecD1, 0, CrossSecD1.Length);
			Array.Clear(CrossSecD2, 0, CrossSecD2.Length);
			Array.Clear(CrossSecS1, 0, CrossSecS1.Length);
			Array.Clear(CrossSecS2, 0, CrossSecS2.Length);
			Array.Clear(Consumption, 0, Consumption.Length);
			// The result codes of the loops go back to their start value too, so no code of the
			// old inputs is left for a loop that is not calculated again (panel totals, exports).
			Array.Clear(ModelLoopCalc.CalcResults, 0, ModelLoopCalc.CalcResults.Length);
			Array.Clear(ModelLoopCalc.PrevCalcResults, 0, ModelLoopCalc.PrevCalcResults.Length);

			Array.Clear(AmpersPer, 0, AmpersPer.Length);
			Array.Clear(CounterPer, 0, CounterPer.Length);
			PERIPHERY_MINIMAXES[(int)ModelPeriphery.Peripheries.Pan_FireR_OnFire, (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI] = MAX_Fire_R_P[activePanel];
			PERIPHERY_MINIMAXES[(int)ModelPeriphery.Peripheries.Pan_FireP_OnFire, (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI] = MAX_Fire_R_P[activePanel];
			PERIPHERY_MINIMAXES[(int)ModelPeriphery.Peripheries.Pan_SND_OnFire, (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI] = MAX_SND[activePanel];
			PERIPHERY_MINIMAXES[(int)ModelPeriphery.Peripheries.Ext_SND_OnFire, (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI] = MAX_Extender_Output;
			PERIPHERY_MINIMAXES[(int)ModelPeriphery.Peripheries.Pan_24V_OnDuty, (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI] = MAX_plus24V_panel[activePanel];
			PERIPHERY_MINIMAXES[(int)ModelPeriphery.Peripheries.Pan_24V_OnFire, (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI] = MAX_plus24V_panel[activePanel];
			PERIPHERY_MINIMAXES[(int)ModelPeriphery.Peripheries.Ext_24V_OnDuty, (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI] = MAX_Extender_Output;
			PERIPHERY_MINIMAXES[(int)ModelPeriphery.Peripheries.Ext_24V_OnFire, (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI] = MAX_Extender_Output;
			PERIPHERY_MINIMAXES[(int)ModelPeriphery.Peripheries.Fire_Relay, (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI] = MAX_Fire_Relays;
			PERIPHERY_MINIMAXES[(int)ModelPeriphery.Peripheries.Fire_Zones, (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI] = MAX_FireZones[activePanel];
			PERIPHERY_MINIMAXES[(int)ModelPeriphery.Peripheries.Redundant_Network, (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI] = MAX_Redundant_Network;

			InputsBattery[(int)Models.InputsBattery.batIn] = BATTERY_MIN_DEF_MAXES[BATTERY_ON_DUTY, (int)rangeDefMinMax.def];
			// The backlight checkboxes start unchecked, which keeps the backlight on for the whole
			// standby time (ChbBacklight_Click in ViewBattery and ViewBattFull).
			InputsBattery[(int)Models.InputsBattery.batRealBackL] = InputsBattery[(int)Models.InputsBattery.batIn];
			InputsBattery[(int)Models.InputsBattery.fire] = BATTERY_MIN_DEF_MAXES[BATTERY_ON_FIRE, (int)rangeDefMinMax.def];
			MaxWEA = DEFAULT_MaxWEA;
			MaxDevPerWEA = DEFAULT_MaxDevPerWEA;

			OneBattCapacity = 0.0;
			Array.Clear(AccumCap, 0, AccumCap.Length);
			Array.Clear(AccumCapPS, 0, AccumCapPS.Length);
			Array.Clear(AccumCapPSx1, 0, AccumCapPSx1.Length);
			Array.Clear(BattCapacityCalc, 0, BattCapacityCalc.Length);
			Array.Clear(BattModulesCalc, 0, BattModulesCalc.Length);
			Array.Clear(BattAccumPS72Calc, 0, BattAccumPS72Calc.Length);
			ConsumptionTotalPan = 0.0;
			ConsumptionTotalExt = 0.0;
		}

		/// <summary>
		/// Clears the longest-loop results of one loop before a new cross-section or Rc
		/// calculation; the loop length input stays.
		/// </summary>
		public void InitLoopLengths(int loopNr) {
			LoopLenD1[loopNr] = 0;
			LoopLenD2[loopNr] = 0;
			LoopLenS1[loopNr] = 0;
			LoopLenS2[loopNr] = 0;
		}

		/// <summary>
		/// True when s is digits with at most one decimal separator of the current culture and at
		/// least one digit, so that Double.Parse(s) succeeds.
		/// </summary>
		public static bool IsValidDouble(string s) {
			if (string.IsNullOrEmpty(s)) {
				return false;
			}
			int digits = 0, separators = 0;
			foreach (char c in s) {
				if (Numbers.IndexOf(c) >= 0) {
					digits++;
				} else if (c == DecimalSeparator) {
					separators++;
				} else {
					return false;
				}
			}
			if (digits == 0 || separators > 1) {
				return false;
			}
			return double.TryParse(s, NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out _);
		}

		/// <summary>
		/// True when int.Parse(s) succeeds.
		/// </summary>
		public static bool IsValidInt(string s) {
			if (string.IsNullOrEmpty(s)) {
				return false;
			}
			return int.TryParse(s, out _);
		}

		/// <summary>
		/// Reads s as a number with either '.' or ',' as the decimal separator; empty or invalid
		/// text gives 0.
		/// </summary>
		public static double String2Double(string s) {
			if (string.IsNullOrEmpty(s)) {
				return 0.0;
			}
			double value;
			if (double.TryParse(WithOsSeparator(s), NumberStyles.Float, CultureInfo.CurrentCulture, out value)) {
				return value;
			}
			return 0.0;
		}

		/// <summary>
		/// s with '.' and ',' both turned into the current culture's decimal separator.
		/// </summary>
		private static string WithOsSeparator(string s) {
			return s.Replace('.', DecimalSeparator).Replace(',', DecimalSeparator);
		}

		/// <summary>
		/// True for the editing and number keys: Back, Delete, the decimal keys and the digits of
		/// both the main keyboard and the number pad.
		/// </summary>
		public static bool IsAllowedKey(KeyEventArgs e) {
			switch (e.Key) {
			case Key.Back:
			case Key.Delete:
			case Key.OemComma:
			case Key.OemPeriod:
			case Key.Decimal:
				return true;
			}
			return (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9);
		}

		/// <summary>
		/// Checks an input text of loop loopNr and stores the outcome in ModelLoopCalc.CalcResults:
		/// NO_ERROR for digits with at most one decimal separator ('.' or ','), ERROR_INVALID_INPUT
		/// for anything else, including an empty text or a lone separator. A valid input clears an
		/// earlier error, so that the edit that mends a loop is accepted.
		/// </summary>
		public static void ValidateOperand(int loopNr, string sValue) {
			bool valid = !string.IsNullOrEmpty(sValue) && IsValidDouble(WithOsSeparator(sValue));
			ModelLoopCalc.CalcResults[loopNr] = valid ? AllCalcResults.NO_ERROR : AllCalcResults.ERROR_INVALID_INPUT;
		}

		#endregion
	}
}
