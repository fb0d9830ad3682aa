using System;
using LoopCalc.ViewModels;

namespace LoopCalc.Models
{
	public class ModelLoopCalc
	{
		public ModelLoopCalc()
		{

		}
		/// <summary>
		/// One result per loop, indexed like the device counters. CalcResults is also written by
		/// ModelHardware.ValidateOperand for the input check; PrevCalcResults keeps the last
		/// calculated result for the exports.
		/// </summary>
		public static ModelHardware.AllCalcResults[] CalcResults = new ModelHardware.AllCalcResults[8];
		public static ModelHardware.AllCalcResults[] PrevCalcResults = new ModelHardware.AllCalcResults[8];

		// Loop current limit, the same numbers as ModelBattCalc.LoopsLoad: 650 mA on PanelType 0,
		// 550 mA on the others, divided by 1.235.
		private const double LOOP_LIMIT_PANEL0 = 650.0;
		private const double LOOP_LIMIT = 550.0;
		private const double LOOP_LIMIT_DIVISOR = 1.235;

		// Cross-section range of the views, mm².
		private const double CROSSSEC_MIN = 0.05;
		private const double CROSSSEC_MAX = 2.5;

		// MIMIC modules over all loops, by PanelType (the input limit of ViewDevModules).
		private static int[] MIMIC_Max = new int[] { 20, 20, 5 };

		// Assumption: the loop output voltage and the lowest voltage a device still works with;
		// their difference is the voltage drop the cable may cause.
		private const double LOOP_OUTPUT_VOLTAGE = 28.0;
		private const double DEVICE_MIN_VOLTAGE = 17.0;
		// Assumption: resistivity of copper, Ω·mm²/m.
		private const double CU_RESISTIVITY = 0.0178;

		// Cable modes, numbered as ViewModelLoopCalc._displayInputNr: 0 cross-section given,
		// 1 Rc given, 2 loop length given.
		private const int MODE_NONE = -1;
		private const int MODE_CROSSSEC = 0;
		private const int MODE_RC = 1;
		private const int MODE_LOOPLEN = 2;

		#region functions

		/// <summary>
		/// Whole metres, rounded down; a negative length gives 0.
		/// </summary>
		private static int LengthMetres(double length) {
			if (length <= 0.0) {
				return 0;
			}
			return (int)Math.Floor(length);
		}

		/// <summary>
		/// Cross-section in mm² rounded up to 0.01.
		/// </summary>
		private static double CrossSecUp(double crossSec) {
			return Math.Ceiling(crossSec * 100.0) / 100.0;
		}

		/// <summary>
		/// Assumption (plain Ohm's law): the smallest cross-section, mm², with which current I (A)
		/// drawn at the mean distance length (m) drops no more than dU over both conductors.
		/// </summary>
		private static double CrossSection(double I, double length, double dU) {
			return CrossSecUp(CU_RESISTIVITY * 2.0 * I * length / dU);
		}

		/// <summary>
		/// Calculates one loop: the loop current of loopIn into Consumption[loopIn], both cable
		/// result sets at loopOut (longest loops from the cross-section or Rc, and smallest
		/// cross-sections from the loop length) and Min_LoopLen_Value[loopOut], and the result code
		/// of the cable mode's set into CalcResults[loopIn] and PrevCalcResults[loopIn]. inputIndex
		/// is one of ViewModelLoopCalc.INPUT_*; with INPUT_CROSSSECTION value is the starter ("0"
		/// cross-section, "1" Rc, "-1" neither), with INPUT_LOOPLENGTH it is the length field that
		/// changed, otherwise it is the mode.
		/// </summary>
		public void Calculate(int loopIn, int loopOut, int inputIndex = -1, string value = "-1") {
			ModelHardware.AllCalcResults result = ModelHardware.AllCalcResults.NO_ERROR;
			double[] LoopsNormalCurrent = new double[8];
			double[] LoopsFireCurrent = new double[8];
			int ActivatedModulesFire = 0;
			int csRcMode = MODE_NONE;
			bool lengthsCalculated = false;

			#region Loop current
			// The battery calculation's per-loop sum, for loopIn only: every loop counted (4 panel
			// and 4 extender loops, 8 on SIMPO), not clamped. The values are in mA.
			if (MainWindow.AllDevices.PanelType != ModelHardware.PANEL_SIMPO) {
				ModelBattCalc.LoopLoad(loopIn, loopIn, ref LoopsNormalCurrent, ref LoopsFireCurrent, ref ActivatedModulesFire, 4, 4);
			} else {
				ModelBattCalc.LoopLoad_SIMPO(loopIn, loopIn, ref LoopsNormalCurrent, ref LoopsFireCurrent, ref ActivatedModulesFire, 8);
			}
			// Assumption: the loop consumption shown is the alarm current.
			MainWindow.AllDevices.Consumption[loopIn] = LoopsFireCurrent[loopIn];
			#endregion

			#region Cable mode
			// The longest loops come from the cross-section or Rc: the starter comes with
			// INPUT_CROSSSECTION, else the value if it names a mode, else the loop's starter.
			if (inputIndex == ViewModelLoopCalc.INPUT_LOOPLENGTH
					|| (inputIndex != ViewModelLoopCalc.INPUT_CROSSSECTION && value != MODE_CROSSSEC.ToString() && value != MODE_RC.ToString())) {
				value = MainWindow.ObjViewModelLoopCalc._displayCsRcCalcStarter[loopOut];
			}
			if (value == MODE_CROSSSEC.ToString()) {
				csRcMode = MODE_CROSSSEC;
			} else if (value == MODE_RC.ToString()) {
				csRcMode = MODE_RC;
			}
			// The cable mode picks the set that decides the result code.
			int calcMode = csRcMode;
			if (inputIndex == ViewModelLoopCalc.INPUT_LOOPLENGTH
					|| (inputIndex != ViewModelLoopCalc.INPUT_CROSSSECTION && MainWindow.ObjViewModelLoopCalc._displayInputNr == MODE_LOOPLEN.ToString())) {
				calcMode = MODE_LOOPLEN;
			}
			#endregion

			#region Cable results
			// Assumption (plain Ohm's law): the devices draw I evenly along the device section, which
			// starts after lead-in A and ends before lead-in B; both conductors carry it.
			double I = MainWindow.AllDevices.Consumption[loopIn] / 1000.0;
			double dU = LOOP_OUTPUT_VOLTAGE - DEVICE_MIN_VOLTAGE;
			double A = MainWindow.AllDevices.CableLenTo1stDeviceA[loopOut];
			double B = MainWindow.AllDevices.CableLenTo1stDeviceB[loopOut];
			bool noDevices = MainWindow.AllDevices.CountAllDevices[loopIn] == 0;

			// Assumption: the shortest loop is the two lead-ins.
			ModelHardware.Min_LoopLen_Value[loopOut] = A + B;

			// Resistance of one conductor, Ω/m; no starter gives 0, so the lengths are zeros.
			double r = 0.0;
			if (csRcMode == MODE_CROSSSEC) {
				if (MainWindow.AllDevices.CrossSecInput[loopOut] > 0.0) {
					r = CU_RESISTIVITY / MainWindow.AllDevices.CrossSecInput[loopOut];
				}
			} else if (csRcMode == MODE_RC) {
				r = MainWindow.AllDevices.RcInput[loopOut] / 1000.0;
			}
			MainWindow.AllDevices.LoopLenD1[loopOut] = 0;
			MainWindow.AllDevices.LoopLenD2[loopOut] = 0;
			MainWindow.AllDevices.LoopLenS1[loopOut] = 0;
			MainWindow.AllDevices.LoopLenS2[loopOut] = 0;
			if (!noDevices && r > 0.0 && I > 0.0) {
				// Lfull: the distance at which all of I would use up dU; spread evenly, the
				// device section may be 2 · (Lfull − lead-in) long.
				double Lfull = dU / (2.0 * r * I);
				// Assumption: S1 and S2 are the class A loop fed from side A or side B only
				// (after a break); D1 (class A) is the shorter of them, D2 is the class B line
				// fed from side A.
				MainWindow.AllDevices.LoopLenS1[loopOut] = LengthMetres(A + B + 2.0 * (Lfull - A));
				MainWindow.AllDevices.LoopLenS2[loopOut] = LengthMetres(A + B + 2.0 * (Lfull - B));
				MainWindow.AllDevices.LoopLenD1[loopOut] = Math.Min(MainWindow.AllDevices.LoopLenS1[loopOut], MainWindow.AllDevices.LoopLenS2[loopOut]);
				MainWindow.AllDevices.LoopLenD2[loopOut] = LengthMetres(A + 2.0 * (Lfull - A));
				lengthsCalculated = true;
			}
			double L = MainWindow.AllDevices.LoopLenInput[loopOut];
			MainWindow.AllDevices.CrossSecD1[loopOut] = 0.0;
			MainWindow.AllDevices.CrossSecD2[loopOut] = 0.0;
			MainWindow.AllDevices.CrossSecS1[loopOut] = 0.0;
			MainWindow.AllDevices.CrossSecS2[loopOut] = 0.0;
			if (!noDevices) {
				// A loop shorter than its lead-ins (or no length) has no cross-section: 0.
				if (L > 0.0 && L >= A + B) {
					double Ldev = L - A - B;
					MainWindow.AllDevices.CrossSecS1[loopOut] = CrossSection(I, A + Ldev / 2.0, dU);
					MainWindow.AllDevices.CrossSecS2[loopOut] = CrossSection(I, B + Ldev / 2.0, dU);
					MainWindow.AllDevices.CrossSecD1[loopOut] = Math.Max(MainWindow.AllDevices.CrossSecS1[loopOut], MainWindow.AllDevices.CrossSecS2[loopOut]);
					MainWindow.AllDevices.CrossSecD2[loopOut] = CrossSection(I, A + (L - A) / 2.0, dU);
				}
			}
			#endregion

			#region Result code
			// Detector rows 0–5 can carry a remote indicator (ModelBattCalc initDetectors).
			int riDetectors = 0;
			for (int det = (int)DEV_DET.T110; det <= (int)DEV_DET.M140_IS; det++) {
				riDetectors += MainWindow.AllDevices.CounterDetectors[loopIn, det];
			}
			int mimicModules = 0;
			for (int loop = 0; loop < 8; loop++) {
				mimicModules += MainWindow.AllDevices.CounterModules[loop, 20] + MainWindow.AllDevices.CounterModules[loop, 21];
			}
			double loopLimit = LOOP_LIMIT;
			if (MainWindow.AllDevices.PanelType == 0) {
				loopLimit = LOOP_LIMIT_PANEL0;
			}
			loopLimit /= LOOP_LIMIT_DIVISOR;

			if (noDevices) {
				result = ModelHardware.AllCalcResults.ERROR_NO_DEVICES;
			} else if (MainWindow.AllDevices.CounterDetectors[loopIn, (int)DEV_DET.FRIFRL] > riDetectors) {
				result = ModelHardware.AllCalcResults.ERROR_RI_EXCEEDS_DETECTORS;
			} else if (mimicModules > MIMIC_Max[MainWindow.AllDevices.PanelType]) {
				result = ModelHardware.AllCalcResults.ERROR_MIMIC_EXCEEDS_DEVICES;
			} else if ((MainWindow.AllDevices.CounterWEA[loopIn, 0] + MainWindow.AllDevices.CounterWEA[loopIn, 1]) > 0
					&& MainWindow.AllDevices.CountAllWEA > MainWindow.AllDevices.MaxWEA) {
				result = ModelHardware.AllCalcResults.ERROR_WEA_EXCEEDS_LIMIT;
			} else if (MainWindow.AllDevices.CounterDevPerWEA[loopIn, 0] > MainWindow.AllDevices.CounterWEA[loopIn, 0] * MainWindow.AllDevices.MaxDevPerWEA
					|| MainWindow.AllDevices.CounterDevPerWEA[loopIn, 1] > MainWindow.AllDevices.CounterWEA[loopIn, 1] * MainWindow.AllDevices.MaxDevPerWEA) {
				result = ModelHardware.AllCalcResults.ERROR_DEV_PER_WEA_EXCEEDS_LIMIT;
			} else if (Math.Max(LoopsNormalCurrent[loopIn], LoopsFireCurrent[loopIn]) > loopLimit) {
				result = ModelHardware.AllCalcResults.ERROR_OVERLOAD;
			} else if (calcMode == MODE_LOOPLEN) {
				double[] crossSecs = new double[] { MainWindow.AllDevices.CrossSecD1[loopOut], MainWindow.AllDevices.CrossSecD2[loopOut],
					MainWindow.AllDevices.CrossSecS1[loopOut], MainWindow.AllDevices.CrossSecS2[loopOut] };
				bool allAboveMax = true, allBelowMin = true;
				foreach (double crossSec in crossSecs) {
					allAboveMax &= crossSec > CROSSSEC_MAX;
					allBelowMin &= crossSec < CROSSSEC_MIN;
				}
				if (MainWindow.AllDevices.LoopLenInput[loopOut] < A + B) {
					result = ModelHardware.AllCalcResults.ERROR_SIDES_AB_EXCEEDS_LOOPLEN;
				} else if (allAboveMax) {
					result = ModelHardware.AllCalcResults.ERROR_ALL_CS_ABOVE_MAX;
				} else if (allBelowMin) {
					result = ModelHardware.AllCalcResults.ERROR_ALL_CS_BELOW_MIN;
				}
			} else if (lengthsCalculated) {
				int[] lengths = new int[] { MainWindow.AllDevices.LoopLenD1[loopOut], MainWindow.AllDevices.LoopLenD2[loopOut],
					MainWindow.AllDevices.LoopLenS1[loopOut], MainWindow.AllDevices.LoopLenS2[loopOut] };
				bool allZero = true, allShort = true;
				foreach (int length in lengths) {
					allZero &= length <= 0;
					allShort &= length < A + B;
				}
				// Assumption: no length at all means too high a resistance; lengths shorter than
				// the two lead-ins mean too many devices for that resistance.
				if (allZero) {
					result = ModelHardware.AllCalcResults.ERROR_HIGH_RESISTANCE;
				} else if (allShort) {
					result = ModelHardware.AllCalcResults.ERROR_DEVICES_TOO_MANY_HIGH_RES;
				}
			}
			#endregion

			CalcResults[loopIn] = result;
			PrevCalcResults[loopIn] = result;
		}
		#endregion
	}
}
