/*
 * Works out the standby and fire-mode currents of a panel and its extender, and from them the
 * battery capacity, the number of PS72 units and the number of batteries needed for the given
 * standby and fire times. Calculate drives the whole run. It reads device counts, output currents
 * and times from MainWindow.AllDevices and picks the constants for the panel type. LoopsLoad or
 * LoopsLoad_SIMPO then sums each loop through the shared LoopLoad routines, the consumption
 * methods turn those sums into board currents, and Calculate sizes the batteries. The instance
 * fields carry state between these steps, and every step appends name/value pairs to
 * BattDebugValues at pDebug.
 */
using System;
using System.Windows;

namespace LoopCalc.Models
{
	/// <summary>
	/// Calculate fills the instance fields and its private helpers read them during the same call.
	/// The static result array is shared by all instances.
	/// </summary>
	public class ModelBattCalc
	{
		public ModelBattCalc()
		{

		}
		/// <summary>
		/// Fixed currents that are added to the A totals in Calculate and in the output methods:
		/// the extender board, the redundant network board, each relay output, and the all-outputs
		/// and per-zone LED fire terms for non-SIMPO panels. CONSUM_PS72 is instead multiplied by
		/// the summed standby and fire times.
		/// </summary>
		private const double CONSUM_Extender = 0.061;
		private const double CONSUM_RedundantNetwork = 0.047;
		private const double CONSUM_RelayOutputs = 0.0315;
		private const double CONSUM_IiAllOutputs = 0.076;
		private const double CONSUM_IiZoneLED = 0.0005;
		private const double CONSUM_PS72 = 0.030;
		/// <summary>
		/// Calculate multiplies every minimum capacity by this factor, so a need of 20 becomes 25.
		/// </summary>
		private const double CONSUM_EN5414coef = 1.25;

		/// <summary>
		/// SIMPO-only currents. The relay current is added per relay in OutputsConsumption_SIMPO,
		/// and the fire term is added once to the SIMPO fire total in Calculate.
		/// </summary>
		private const double CONSUM_SIMPO_RELAY = 0.0286;
		private const double CONSUM_SIMPO_FIRE = 0.0673;

		/// <summary>
		/// Per-panel-type tables. Calculate copies index 1 for PanelType 1, index 2 for PANEL_SIMPO
		/// and index 0 for any other type into the matching instance fields. LoopsConsumption_SIMPO
		/// also reads LoopBoardConsArr[2] directly.
		/// </summary>
		private static double[] CONSUM_Panel_Arr = new double[] { 0.240, 0.240, 0.121150 };
		private static double[] LoopBoardConsArr = new double[] { 0.064, 0.064, 0.088 };
		private static double[] CONSUM_Buzzer_Arr = new double[] { 0.011, 0.011, 0.000 };
		private static double[] CONSUM_Backlight_Arr = new double[] { 0.063, 0.0295, 0.05575 };
		private static double[] CONSUM_LED_Arr = new double[] { 0.0015, 0.0015, 0.00325 };

		/// <summary>
		/// SIMPO loop converter model. Efficiency is Eta[0] below Iout[0] and Eta[2] above Iout[2];
		/// between the two it is Eta[0] + (I - Iout[0]) * Eta[1], which reaches 0.37 + 0.06 * 3 =
		/// 0.55 at Iout[2], so the ramp joins both ends.
		/// </summary>
		private static double CONSUM_SIMPO_Uout = 28.7;
		private static double CONSUM_SIMPO_Uin = 12.0;
		private static double[] CONSUM_SIMPO_Eta = new double[] { 0.37, 3.00, 0.55 };
		private static double[] CONSUM_SIMPO_Iout = new double[] { 0.04, 0.00, 0.10 };
		/// <summary>
		/// Read by OutputsConsumption_SIMPO as efficiency (index 0), output voltage (index 1) and
		/// input voltage (index 2).
		/// </summary>
		private static double[] CONSUM_SIMPO_Outputs = new double[] { 0.78, 24.0, 12.0 };

		private static double[] Pan_Const = new double[] { 28.842, 29.535, 0.000 };
		/// <summary>
		/// Static initializers run in textual order, so Pan_Const must stay above this line or the
		/// division would read a null array. Uin is a const folded in at compile time, so its later
		/// position does no harm. Index 0 gives 28.842 / 12.65 = 2.28, the factor for panel output
		/// currents in OutputsConsumption; index 2 gives 0.
		/// </summary>
		private static double[] Pan_C1_Arr = new double[] { Pan_Const[0] / ModelBattCalc.Uin, Pan_Const[1] / ModelBattCalc.Uin, Pan_Const[2] / ModelBattCalc.Uin };
		
		/// <summary>
		/// LoopsConsumption divides the weighted loop sums by Uin. CnL1 + i * Delta_Cn is the
		/// weight of the i-th loop on a board, so i = 2 gives 32.416, the value of CnL3. Ct
		/// multiplies a board's sum when more than one of its loops draws current.
		/// </summary>
		private const double Uin = 12.65;
		private const double Delta_Cn = 2.233;
		private const double Ct = 1.105;
		private const double CnL1 = 27.950;
		private const double CnL2 = 30.183;
		private const double CnL3 = 32.416;
		private const double CnL4 = 34.649;
		private const double Exp_Const = 29.012;
		/// <summary>
		/// 29.012 / 12.65, about 2.2934, multiplies the extender output currents in
		/// OutputsConsumption.
		/// </summary>
		private const double Exp_C1 = Exp_Const / Uin;

		/// <summary>
		/// Names for the columns of the detectors, modules and sounders tables in LoopLoad: 0 is
		/// fire current, 1 is standby current, 2 is device count. The loops index these columns
		/// with literal numbers.
		/// </summary>
		private const int DeviceFireCurrent		= 0;
		private const int DeviceStandbyCurrent	= 1;
		private const int DeviceNumber			= 2;

		/// <summary>
		/// Fixed zone count per panel type, indexed like the tables above. Calculate writes it into
		/// CounterPer[1] and later multiplies it by a per-zone current, so type 0 gives 200 *
		/// 0.0005 = 0.1 in fire mode.
		/// </summary>
		private static  int[] FireZones_Pan = new int[] { 200, 96, 16 };

		/// <summary>
		/// Per-run copies of the panel-type tables. The switch in Calculate sets them before any
		/// consumption method reads them.
		/// </summary>
		private double CONSUM_Panel;
		private double LoopBoardCons;
		private double CONSUM_Backlight;
		private double CONSUM_Buzzer;
		private double CONSUM_LED;
		private double Pan_C1;
		#region Battery Capacity

		/// <summary>
		/// Start values from column 1 of BATTERY_MIN_DEF_MAXES. Calculate overwrites all three from
		/// InputsBattery before use, and later uses column 0 of the backlight row as a lower bound.
		/// </summary>
		private double time_OnDuty = ModelHardware.BATTERY_MIN_DEF_MAXES[ ModelHardware.BATTERY_ON_DUTY, 1 ];
		private double time_OnDuty_Backlight = ModelHardware.BATTERY_MIN_DEF_MAXES[ ModelHardware.BATTERY_ON_DUTY_BACKLIGHT, 1 ];
		private double time_OnFire = ModelHardware.BATTERY_MIN_DEF_MAXES[ ModelHardware.BATTERY_ON_FIRE, 1 ];
 
		#endregion
		/// <summary>
		/// Next free slot in BattDebugValues. Calculate resets it to 0, and each step writes Name
		/// and Value at this index and then increments it, so the order of calls decides where each
		/// entry lands.
		/// </summary>
		private int pDebug;
		#region Loopcalc inputs
		/// <summary>
		/// Output currents copied from AmpersPer[0..7] at the start of Calculate. The output
		/// methods read them from these fields, not through parameters.
		/// </summary>
		private double outPan_FireR_OnFire;
		private double outPan_FireP_OnFire;
		private double outPan_SND_OnFire;
		private double outExp_SND_OnFire;
		private double outPan_24V_OnDuty;
		private double outPan_24V_OnFire;
		private double outExp_24V_OnDuty;
		private double outExp_24V_OnFire;
		
		/// <summary>
		/// Calculate sets Relays_OnDuty to 0 and takes Relays_OnFire and
		/// RedundantNetworkBoard_OnDuty from CounterPer[0] and CounterPer[2]. PanelZones_OnFire
		/// comes from CounterPer[1] after the panel-type switch has written it.
		/// </summary>
		private int Relays_OnDuty;
		private int Relays_OnFire;
		private double RedundantNetworkBoard_OnDuty;
		private int PanelZones_OnFire;
		#endregion
		
		/// <summary>
		/// Calculate writes ERROR_OVERLOAD at the index of the first overloaded loop. The index is
		/// always below 8 because the load methods never check more than eight loops.
		/// </summary>
		private static ModelHardware.AllCalcResults[] result = new ModelHardware.AllCalcResults[8];
		/// <summary>
		/// Calculate sets this to 8, the length of the loop arrays, so any lower return from a load
		/// method names an overloaded loop.
		/// </summary>
		private int Result_OK;

		#region functions

		/// <summary>
		/// Counts flagged loop controllers in the inclusive range; Calculate uses 0-3 for the panel
		/// and 4-7 for the extender. Later steps use only the count, not which flags are set: loop
		/// i of a board is summed when its position is below the count.
		/// </summary>
		private int GetLoops(int minLoop, int maxLoop) {
			int countLoop = 0;
			for (int i = minLoop; i <= maxLoop; i++) {
				if(MainWindow.AllDevices.LoopControllers[i] == true) {
					countLoop++;
				}
			}
			return countLoop;
		}

		/// <summary>
		/// Rebuilds the detector table for one loop. Rows 0-8 come from the first nine detector
		/// types, rows 9 and 10 from accessories 2 and 3, and rows 11-14 from modules 10-13, each
		/// with fire current, standby current and a zeroed count. LoopLoad sorts, splits and
		/// inserts rows in this table per loop, so each loop must start again from this same state.
		/// </summary>
		private static void initDetectors(ref double[,] detectors, ref int FirstLineSensors, ref int LastLineSensors, ref int DetectorsNmbr) {
			int i;

			for (i = 0; i < 9; ++i) {
				// Column 2 holds the fire current and column 3 the standby current, both as text.
				// Double.Parse uses the current culture and throws on text that is not a number.
				detectors[i, 0] = Double.Parse(MainWindow.AllDevices.ArrayDetectors[i, 2]);
				detectors[i, 1] = Double.Parse(MainWindow.AllDevices.ArrayDetectors[i, 3]);
				detectors[i, 2] = 0.0;
			}
			// Only rows 0-5 can take the tenth detector type in LoopLoad.
			FirstLineSensors = 0;
			LastLineSensors = 5;

			// i is 9 here. Each block below writes row i and then post-increments, so the count
			// ends at 15.
			detectors[i, 0] = Double.Parse(MainWindow.AllDevices.ArrayAccessories[2, 2]);
			detectors[i, 1] = Double.Parse(MainWindow.AllDevices.ArrayAccessories[2, 3]);
			detectors[i++, 2] = 0.0;

			detectors[i, 0] = Double.Parse(MainWindow.AllDevices.ArrayAccessories[3, 2]);
			detectors[i, 1] = Double.Parse(MainWindow.AllDevices.ArrayAccessories[3, 3]);
			detectors[i++, 2] = 0.0;

			detectors[i, 0] = Double.Parse(MainWindow.AllDevices.ArrayModules[10, 2]);
			detectors[i, 1] = Double.Parse(MainWindow.AllDevices.ArrayModules[10, 3]);
			detectors[i++, 2] = 0.0;

			detectors[i, 0] = Double.Parse(MainWindow.AllDevices.ArrayModules[11, 2]);
			detectors[i, 1] = Double.Parse(MainWindow.AllDevices.ArrayModules[11, 3]);
			detectors[i++, 2] = 0.0;

			detectors[i, 0] = Double.Parse(MainWindow.AllDevices.ArrayModules[12, 2]);
			detectors[i, 1] = Double.Parse(MainWindow.AllDevices.ArrayModules[12, 3]);
			detectors[i++, 2] = 0.0;

			detectors[i, 0] = Double.Parse(MainWindow.AllDevices.ArrayModules[13, 2]);
			detectors[i, 1] = Double.Parse(MainWindow.AllDevices.ArrayModules[13, 3]);
			detectors[i++, 2] = 0.0;

			DetectorsNmbr = i;
		}
		/// <summary>
		/// Sums standby and fire current, in mA, of the loops firstLoop to lastLoop for the non-SIMPO
		/// panels. It writes no debug entry and does not clamp, so LoopsLoad and
		/// ModelLoopCalc.Calculate share it.
		/// </summary>
		internal static void LoopLoad(int firstLoop, int lastLoop, ref double[] LoopsNormalCurrent, ref double[] LoopsFireCurrent,
			ref int ActivatedModulesFire, int PanelLoops, int ExtenderLoops) {
			// detectors has room for its 15 rows plus the one split row LoopLoad may insert per
			// loop; modules uses 19 rows.
			double[,] detectors = new double[16, 3];
			double[,] modules = new double[26, 3];
			double[,] sounders = new double[44,3];
			int indexFirstLineSensors = 0, indexLastLineSensors = 0, DetectorsNmbr = 0;
			int j = 0;
			double detTemp;
			int ModulesCounter = 0;
			int k, i;

			#region Array init
			// Sounder rows 0-23 copy the currents of every fourth sounder type and rows 24-43
			// those of every second type: S = 6 reads type 4, and S = 27 reads type 26. Columns 3
			// and 4 of ArraySounders are fire and standby current.
			j = 0;
			for (int S = 0; S < 24; S++) {
				sounders[j, 0] = Double.Parse(MainWindow.AllDevices.ArraySounders[((S / 4) * 4) + 0, 3]);
				sounders[j++, 1] = Double.Parse(MainWindow.AllDevices.ArraySounders[((S / 4) * 4) + 0, 4]);
			}
			for (int S = 24; S < 44; S++) {
				sounders[j, 0] = Double.Parse(MainWindow.AllDevices.ArraySounders[((S / 2) * 2) + 0, 3]);
				sounders[j++, 1] = Double.Parse(MainWindow.AllDevices.ArraySounders[((S / 2) * 2) + 0, 4]);
			}

			j = 0;
			// Modules 10-13 are skipped because initDetectors treats them as detector rows. The
			// other 18 modules fill rows 0-17, accessory 0 fills row 18, and the per-loop module
			// pass skips the same four so j stays aligned with these rows.
			for (int mod = 0; mod < 22; mod++) {
				if (mod == 10 || mod == 12) {
					continue;
				}
				if (mod == 11 || mod == 13) {
					continue;
				}

				modules[j, 0] = Double.Parse(MainWindow.AllDevices.ArrayModules[mod, 2]);
				modules[j++, 1] = Double.Parse(MainWindow.AllDevices.ArrayModules[mod, 3]);
			}
			modules[j, 0] = Double.Parse(MainWindow.AllDevices.ArrayAccessories[0, 2]);
			modules[j++, 1] = Double.Parse(MainWindow.AllDevices.ArrayAccessories[0, 3]);
			#endregion

			// Each loop in range is zeroed and gets a fresh detector table, so counts and any
			// inserted row from the previous loop do not carry over.
			for (i = firstLoop; i <= lastLoop; i++) {
				LoopsNormalCurrent[i] = 0.0;
				LoopsFireCurrent[i] = 0.0;

				initDetectors(ref detectors, ref indexFirstLineSensors, ref indexLastLineSensors, ref DetectorsNmbr);

				// Loops 0-3 belong to the panel and 4-7 to the extender. A loop whose position is
				// not below its board's count keeps zero current.
				if ((i < 4 && i < PanelLoops) || (i > 3 && (i - 4) < ExtenderLoops)) {
					ModulesCounter = MainWindow.AllDevices.CounterAccessories[i, 1];
					// Accessory 1 adds its standby current here and its fire current further down.
					LoopsNormalCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayAccessories[1, 3]);

					j = 0;
					for (int S = 0; S < 44; S++) {
						ModulesCounter = MainWindow.AllDevices.CounterSounders[i, S];
						LoopsNormalCurrent[i] += ModulesCounter * sounders[j, 1];
						LoopsFireCurrent[i] += ModulesCounter * sounders[j, 0];
						j++;
					}
					j = 0;
					for (int mod = 0; mod < 22; mod++) {
						if (mod == 10 || mod == 12) {
							continue;
						}
						if (mod == 11 || mod == 13) {
							continue;
						}
						ModulesCounter = MainWindow.AllDevices.CounterModules[i, mod];
						// For modules 18 and 19, the counts in CounterDevPerWEA columns 0 and 1
						// are taken off before their currents are added.
						if (mod == 18 || mod == 19) {
							ModulesCounter -= MainWindow.AllDevices.CounterDevPerWEA[i, (mod - 18)];
						}
						LoopsNormalCurrent[i] += ModulesCounter * modules[j, 1];
						LoopsFireCurrent[i] += ModulesCounter * modules[j, 0];
						// Every module, and accessory 0 below, adds to ActivatedModulesFire. The
						// counter accumulates across loops, and LoopsLoad zeroes it first.
						ActivatedModulesFire += ModulesCounter;
						j++;
					}
					LoopsNormalCurrent[i] += MainWindow.AllDevices.CounterAccessories[i, 0] * Double.Parse(MainWindow.AllDevices.ArrayAccessories[0, 3]);

					ModulesCounter = MainWindow.AllDevices.CounterAccessories[i, 0];
					LoopsFireCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayAccessories[0, 2]);
					ActivatedModulesFire += ModulesCounter;

					j = 0;
					// Detector rows add only standby current here and record their counts in
					// column 2. Fire current is chosen later by ranking.
					for (; j < 9; j++) {
						ModulesCounter = MainWindow.AllDevices.CounterDetectors[i, j];
						LoopsNormalCurrent[i] += ModulesCounter * detectors[j, 1];
						detectors[j, 2] += ModulesCounter;
					}

					// j is 9 after the loop, so these six steps fill the counts of rows 9-14 in
					// the order initDetectors laid them out.
					ModulesCounter = MainWindow.AllDevices.CounterAccessories[i, 2];
					LoopsNormalCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayAccessories[2, 3]);
					detectors[j++, 2] += ModulesCounter;

					ModulesCounter = MainWindow.AllDevices.CounterAccessories[i, 3];
					LoopsNormalCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayAccessories[3, 3]);
					detectors[j++, 2] += ModulesCounter;

					ModulesCounter = MainWindow.AllDevices.CounterModules[i, 10];
					LoopsNormalCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayModules[10, 3]);
					detectors[j++, 2] += ModulesCounter;
					ModulesCounter = MainWindow.AllDevices.CounterModules[i, 11];

					LoopsNormalCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayModules[11, 3]);
					detectors[j++, 2] += ModulesCounter;
					ModulesCounter = MainWindow.AllDevices.CounterModules[i, 12];

					LoopsNormalCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayModules[12, 3]);
					detectors[j++, 2] += ModulesCounter;
					ModulesCounter = MainWindow.AllDevices.CounterModules[i, 13];

					LoopsNormalCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayModules[13, 3]);
					detectors[j++, 2] += ModulesCounter;

					ModulesCounter = MainWindow.AllDevices.CounterAccessories[i, 1];
					LoopsFireCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayAccessories[1, 2]);
					// Sorts rows 0-5 by fire current, highest first, with ties going to the lower
					// standby current. The tenth detector type therefore attaches first to the
					// types with the largest fire current.
					for (j = indexFirstLineSensors; j <= indexLastLineSensors - 1; ++j) {
						for (k = j + 1; k <= indexLastLineSensors; ++k) {
							if ((detectors[j, 0] < detectors[k, 0]) ||
								((detectors[j, 0] == detectors[k, 0]) && (detectors[j, 1] > detectors[k, 1]))) {
								for (int l = 0; l <= 2; ++l) {
									detTemp=detectors[j,l];
									detectors[j,l]=detectors[k,l];
									detectors[k,l]=detTemp;
								}
							}
						}
					}

					// The tenth detector type gets no row of its own. Its count is spread over
					// rows 0-5 in sorted order, adding its own fire and standby currents to each
					// row it covers. When fewer remain than a row holds, the row is split: 3 left
					// on a row of 5 leaves a row of 2, and a copy with the raised currents and a
					// count of 3 is inserted after indexLastLineSensors. Any count left after row
					// indexLastLineSensors adds nothing.
					int LsTempCounter = MainWindow.AllDevices.CounterDetectors[i, 9];
					if (LsTempCounter > 0) {
						for (j = indexFirstLineSensors; (j <= indexLastLineSensors) && (LsTempCounter > 0); ++j) {
							if (detectors[j, 2] > 0) {
								if (LsTempCounter < detectors[j, 2]) {
									detectors[j, 2] -= LsTempCounter;
									// Moves rows indexLastLineSensors+1 to DetectorsNmbr-1 one
									// place down to free a slot. One spare row is enough because
									// break ends the pass after a single split.
									for (k = DetectorsNmbr; k > indexLastLineSensors; --k) {
										detectors[k, 1] = detectors[k - 1, 1];
										detectors[k, 0] = detectors[k - 1, 0];
										detectors[k, 2] = detectors[k - 1, 2];
									}
									indexLastLineSensors++;
									detectors[indexLastLineSensors, 0] = detectors[j, 0] + Double.Parse(MainWindow.AllDevices.ArrayDetectors[9, 2]);
									detectors[indexLastLineSensors, 1] = detectors[j, 1] + Double.Parse(MainWindow.AllDevices.ArrayDetectors[9, 3]);
									detectors[indexLastLineSensors, 2] = LsTempCounter;
									DetectorsNmbr++;
									break;
								}
								// The whole row takes both currents, as in the split branch above.
								detectors[j, 0] += Double.Parse(MainWindow.AllDevices.ArrayDetectors[9, 2]);
								detectors[j, 1] += Double.Parse(MainWindow.AllDevices.ArrayDetectors[9, 3]);
								LsTempCounter -= (int)detectors[j, 2];
							}
						}
					}

					// Re-sorts every row, including any inserted one, in the same order, so the
					// pass below meets the highest fire currents first.
					for (j = 0; j < DetectorsNmbr - 1; ++j) {
						for (k = j + 1; k < DetectorsNmbr; ++k) {
							if ((detectors[j, 0] < detectors[k, 0]) ||
								((detectors[j, 0] == detectors[k, 0]) && (detectors[j, 1] > detectors[k, 1]))) {
								for (int l = 0; l <= 2; ++l) {
									detTemp = detectors[j,l];
									detectors[j,l]=detectors[k,l];
									detectors[k,l]=detTemp;
								}
							}
						}
					}

					// k counts the devices that still draw fire current: the first ten, in sorted
					// order, add column 0 and the rest add column 1. Example: a row of 6 at fire 5
					// adds 30, leaving k at 4. A following row of 8 at fire 3 then adds 4 * 3 plus
					// 4 times its standby current, and k becomes 0.
					k = 10;
					for (j = 0; j < DetectorsNmbr; ++j) {
						if (detectors[j, 2] > 0) {
							if (k == 0) {
								LoopsFireCurrent[i] += detectors[j, 2] * detectors[j, 1];
							} else if (k >= detectors[j, 2]) {
								LoopsFireCurrent[i] += detectors[j, 2] * detectors[j, 0];
								k -= (int)detectors[j, 2];
							} else {
								LoopsFireCurrent[i] += k * detectors[j, 0];
								LoopsFireCurrent[i] += (detectors[j, 2] - k) * detectors[j, 1];
								k = 0;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Sums standby and fire current per loop for the non-SIMPO panels, in mA, and then
		/// converts to A. It returns the first loop above the loop current limit, or the
		/// Result_OK captured on entry when no loop is above it.
		/// </summary>
		private int LoopsLoad(ref double[] LoopsNormalCurrent, ref double[] LoopsFireCurrent, 
			ref int ActivatedModulesNormal, ref int ActivatedModulesFire,
			int PanelLoops, int ExtenderLoops) {
			int result=Result_OK;
			int i;
			double MaxLoopCurrent;

			// The limit is 650 / 1.235 / 1000, about 0.5263, for PanelType 0, and 550 / 1.235 /
			// 1000, about 0.4453, for the other types. It is in the same unit as the loop currents
			// after the division by 1000 below.
			double currentTemp=550.0;
			if (MainWindow.AllDevices.PanelType == 0) {
				currentTemp = 650.0;
			}
			MaxLoopCurrent = currentTemp / 1.235 / 1000.0;

			MainWindow.AllDevices.BattDebugValues[pDebug].Name="MaxLoopCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=MaxLoopCurrent;
			pDebug++;

			ActivatedModulesNormal = 0;
			ActivatedModulesFire = 0;
						
			// Eight loops for type 0, four for type 1, two for PANEL_SIMPO and eight for any other
			// type. Indexes beyond the count keep the zeros of the fresh arrays from Calculate.
			int loopsnmbr=8;
			if (MainWindow.AllDevices.PanelType == 0) {
				loopsnmbr = 8;
			} else if (MainWindow.AllDevices.PanelType == 1) {
				loopsnmbr = 4;
			} else if (MainWindow.AllDevices.PanelType == ModelHardware.PANEL_SIMPO) {
				loopsnmbr = 2;
			}

			// LoopLoad works in mA, and the loop below converts each loop to A before the
			// comparison.
			LoopLoad(0, loopsnmbr - 1, ref LoopsNormalCurrent, ref LoopsFireCurrent, ref ActivatedModulesFire, PanelLoops, ExtenderLoops);

			for (i = 0; i < loopsnmbr; i++) {
				LoopsNormalCurrent[i] = LoopsNormalCurrent[i] / 1000.0;
				LoopsFireCurrent[i] = LoopsFireCurrent[i] / 1000.0;

				MainWindow.AllDevices.BattDebugValues[pDebug].Name="LoopsNormalCurrent"+i;
				MainWindow.AllDevices.BattDebugValues[pDebug].Value=LoopsNormalCurrent[i];
				pDebug++;
				MainWindow.AllDevices.BattDebugValues[pDebug].Name="LoopsFireCurrent"+i;
				MainWindow.AllDevices.BattDebugValues[pDebug].Value=LoopsFireCurrent[i];
				pDebug++;

				// A loop above the limit is clamped to MaxLoopCurrent in both modes, and the first
				// such loop is returned, so Calculate reports it as overloaded. CalcResultBatt is
				// set to -1 only on the branch where neither value exceeds the limit.
				if (LoopsNormalCurrent[i] > MaxLoopCurrent || LoopsFireCurrent[i] > MaxLoopCurrent) {
					result = Math.Min(result, i);
					LoopsNormalCurrent[i] = Math.Min(LoopsNormalCurrent[i], MaxLoopCurrent);
					LoopsFireCurrent[i] = Math.Min(LoopsFireCurrent[i], MaxLoopCurrent);
				} else {
					ModelHardware.CalcResultBatt = -1;
				}
			}
			return result;
		}
		/// <summary>
		/// Turns loop currents into board currents, separately for standby and fire. For each board
		/// it weights each used loop by CnL1 + i * Delta_Cn, multiplies by Ct when more than one
		/// loop is non-zero, divides by Uin and adds LoopBoardCons per used loop. Example for type
		/// 0 with loops 0 and 1 at 0.1: (2.795 + 3.0183) * 1.105 / 12.65 = 0.5078, plus 2 * 0.064,
		/// gives 0.6358. The results build on the values passed in, so callers pass zeros.
		/// </summary>
		private void LoopsConsumption(ref double[] LoopsNormalCurrent, ref double[] LoopsFireCurrent,
			ref double PanelNormalCurrent, ref double ExtenderNormalCurrent, 
			ref double PanelFireCurrent, ref double ExtenderFireCurrent,
			int PanelLoops, int ExtenderLoops) {
			int CntrNN=0;
			int CntrFN = 0;
			int i;

			#region Loops (Panel)
			for (i = 0; i <= 3; ++i) {
				if (i < PanelLoops) {
					PanelNormalCurrent += LoopsNormalCurrent[i] * (CnL1 + (i * Delta_Cn));
					PanelFireCurrent += LoopsFireCurrent[i] * (CnL1 + (i * Delta_Cn));

					if (LoopsNormalCurrent[i] > 0) {
						CntrNN++;
					}
					if (LoopsFireCurrent[i] > 0) {
						CntrFN++;
					}
				}
			}
			if (CntrNN>1) {
				PanelNormalCurrent *= Ct;
			}
			if (CntrFN > 1) {
				PanelFireCurrent *= Ct;
			}

			PanelNormalCurrent /= Uin;
			PanelFireCurrent /= Uin;

			PanelNormalCurrent += PanelLoops * LoopBoardCons;
			PanelFireCurrent += PanelLoops * LoopBoardCons;
			#endregion

			#region Loops (Extender)
			// The counters restart so the extender's Ct depends only on its own loops.
			CntrNN = 0;
			CntrFN = 0;

			for (i = 4; i <= 7; ++i) {
				if ((i - 4) < ExtenderLoops) {
					ExtenderNormalCurrent += LoopsNormalCurrent[i] * (CnL1 + ((i - 4) * Delta_Cn));
					ExtenderFireCurrent += LoopsFireCurrent[i] * (CnL1 + ((i - 4) * Delta_Cn));

					if (LoopsNormalCurrent[i] > 0) {
						CntrNN++;
					}
					if (LoopsFireCurrent[i] > 0) {
						CntrFN++;
					}
				}
			}
			if (CntrNN>1) {
				ExtenderNormalCurrent *= Ct;
			}
			if (CntrFN > 1) {
				ExtenderFireCurrent *= Ct;
			}

			ExtenderNormalCurrent /= Uin;
			ExtenderFireCurrent /= Uin;

			ExtenderNormalCurrent += ExtenderLoops * LoopBoardCons;
			ExtenderFireCurrent += ExtenderLoops * LoopBoardCons;
			#endregion

            MainWindow.AllDevices.BattDebugValues[pDebug].Name="=========== LoopsConsumption =========";
            MainWindow.AllDevices.BattDebugValues[pDebug].Value=0.0;
            pDebug++;
            MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelNormalCurrent";
            MainWindow.AllDevices.BattDebugValues[pDebug].Value=PanelNormalCurrent;
            pDebug++;
            MainWindow.AllDevices.BattDebugValues[pDebug].Name="ExtenderNormalCurrent";
            MainWindow.AllDevices.BattDebugValues[pDebug].Value=ExtenderNormalCurrent;
            pDebug++;
            MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelFireCurrent";
            MainWindow.AllDevices.BattDebugValues[pDebug].Value=PanelFireCurrent;
            pDebug++;
            MainWindow.AllDevices.BattDebugValues[pDebug].Name="ExtenderFireCurrent";
            MainWindow.AllDevices.BattDebugValues[pDebug].Value=ExtenderFireCurrent;
            pDebug++;
		}
		/// <summary>
		/// Assigns, rather than adds to, the four output currents for non-SIMPO panels. Panel
		/// outputs are scaled by Pan_C1, so 0.5 at 2.28 gives 1.14, and extender outputs by Exp_C1.
		/// When at least one relay is counted, relays add CONSUM_LED once plus CONSUM_RelayOutputs
		/// per relay.
		/// </summary>
		private void OutputsConsumption(ref double PanelOutsNormalCurrent, ref double ExtenderOutsNormalCurrent,
			ref double PanelOutsFireCurrent, ref double ExtenderOutsFireCurrent) {
			
			#region Outputs (Panel)
			PanelOutsNormalCurrent = outPan_24V_OnDuty * Pan_C1;
			if(Relays_OnDuty > 0) {
				PanelOutsNormalCurrent += (CONSUM_LED + (Relays_OnDuty * CONSUM_RelayOutputs));
			}
			// Fire mode scales all four panel fire-mode outputs; the extender uses only its
			// sounder and 24 V outputs.
			PanelOutsFireCurrent = (outPan_FireR_OnFire + outPan_FireP_OnFire + outPan_SND_OnFire + outPan_24V_OnFire) * Pan_C1;
			if(Relays_OnFire > 0) {
				PanelOutsFireCurrent += (CONSUM_LED + (Relays_OnFire * CONSUM_RelayOutputs) );
			}
			#endregion

			#region Outputs (Extender)
			ExtenderOutsNormalCurrent = outExp_24V_OnDuty * Exp_C1;
			ExtenderOutsFireCurrent = (outExp_SND_OnFire + outExp_24V_OnFire) * Exp_C1;
			#endregion

			MainWindow.AllDevices.BattDebugValues[pDebug].Name="========= OutputsConsumption =========";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=0.0;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelOutsNormalCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=PanelOutsNormalCurrent;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelOutsFireCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=PanelOutsFireCurrent;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="ExtenderOutsNormalCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=ExtenderOutsNormalCurrent;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="ExtenderOutsFireCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=ExtenderOutsFireCurrent;
			pDebug++;
		}

		/// <summary>
		/// The SIMPO variant of LoopLoad, shared by LoopsLoad_SIMPO and ModelLoopCalc.Calculate.
		/// Standby current is summed only for loops below PanelLoops.
		/// </summary>
		internal static void LoopLoad_SIMPO(int firstLoop, int lastLoop, ref double[] LoopsNormalCurrent, ref double[] LoopsFireCurrent,
			ref int ActivatedModulesFire, int PanelLoops) {
			double[,] detectors = new double[16, 3];
			double[,] modules = new double[26, 3];
			double[,] sounders = new double[44,3];
			int indexFirstLineSensors = 0, indexLastLineSensors = 0, DetectorsNmbr = 0;
			int j = 0;
			double detTemp;
			int ModulesCounter = 0;
			int k, i;

			#region Array init
			j = 0;
			for (int S = 0; S < 24; S++) {
				sounders[j, 0] = Double.Parse(MainWindow.AllDevices.ArraySounders[((S / 4) * 4) + 0, 3]);
				sounders[j++, 1] = Double.Parse(MainWindow.AllDevices.ArraySounders[((S / 4) * 4) + 0, 4]);
			}
			for (int S = 24; S < 44; S++) {
				sounders[j, 0] = Double.Parse(MainWindow.AllDevices.ArraySounders[((S / 2) * 2) + 0, 3]);
				sounders[j++, 1] = Double.Parse(MainWindow.AllDevices.ArraySounders[((S / 2) * 2) + 0, 4]);
			}

			j = 0;
			for (int mod = 0; mod < 22; mod++) {
				if (mod == 10 || mod == 12) {
					continue;
				}
				if (mod == 11 || mod == 13) {
					continue;
				}

				modules[j, 0] = Double.Parse(MainWindow.AllDevices.ArrayModules[mod, 2]);
				modules[j++, 1] = Double.Parse(MainWindow.AllDevices.ArrayModules[mod, 3]);
			}
			modules[j, 0] = Double.Parse(MainWindow.AllDevices.ArrayAccessories[0, 2]);
			modules[j++, 1] = Double.Parse(MainWindow.AllDevices.ArrayAccessories[0, 3]);
			#endregion

			for (i = firstLoop; i <= lastLoop; i++) {
				LoopsNormalCurrent[i] = 0.0;
				LoopsFireCurrent[i] = 0.0;

				initDetectors(ref detectors, ref indexFirstLineSensors, ref indexLastLineSensors, ref DetectorsNmbr);

				// Only these loops get the detector ranking. Fire current from modules, accessory
				// 0, sounders and accessory 1 is added after this block for every loop in range,
				// with no extender test.
				if (i < PanelLoops) {
					j = 0;
					for (; j < 9; j++) {
						ModulesCounter = MainWindow.AllDevices.CounterDetectors[i, j];
						LoopsNormalCurrent[i] += ModulesCounter * detectors[j, 1];
						detectors[j, 2] += ModulesCounter;
					}

					ModulesCounter = MainWindow.AllDevices.CounterAccessories[i, 2];
					LoopsNormalCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayAccessories[2, 3]);
					detectors[j++, 2] += ModulesCounter;

					ModulesCounter = MainWindow.AllDevices.CounterAccessories[i, 3];
					LoopsNormalCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayAccessories[3, 3]);
					detectors[j++, 2] += ModulesCounter;

					ModulesCounter = MainWindow.AllDevices.CounterModules[i, 10];
					LoopsNormalCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayModules[10, 3]);
					detectors[j++, 2] += ModulesCounter;
					ModulesCounter = MainWindow.AllDevices.CounterModules[i, 11];

					LoopsNormalCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayModules[11, 3]);
					detectors[j++, 2] += ModulesCounter;
					ModulesCounter = MainWindow.AllDevices.CounterModules[i, 12];

					LoopsNormalCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayModules[12, 3]);
					detectors[j++, 2] += ModulesCounter;
					ModulesCounter = MainWindow.AllDevices.CounterModules[i, 13];

					LoopsNormalCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayModules[13, 3]);
					detectors[j++, 2] += ModulesCounter;

					j = 0;
					for (int mod = 0; mod < 22; mod++) {
						if (mod == 10 || mod == 12) {
							continue;
						}
						if (mod == 11 || mod == 13) {
							continue;
						}
						// Standby here uses the full counts of modules 18 and 19, without the
						// CounterDevPerWEA deduction that LoopLoad makes.
						ModulesCounter = MainWindow.AllDevices.CounterModules[i, mod];
						LoopsNormalCurrent[i] += ModulesCounter * modules[j, 1];
						j++;
					}
					LoopsNormalCurrent[i] += MainWindow.AllDevices.CounterAccessories[i, 0] * Double.Parse(MainWindow.AllDevices.ArrayAccessories[0, 3]);

					j = 0;
					for (int S = 0; S < 44; S++) {
						ModulesCounter = MainWindow.AllDevices.CounterSounders[i, S];
						LoopsNormalCurrent[i] += ModulesCounter * sounders[j, 1];
						j++;
					}

					ModulesCounter = MainWindow.AllDevices.CounterAccessories[i, 1];
					LoopsNormalCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayAccessories[1, 3]);

					for (j = indexFirstLineSensors; j <= indexLastLineSensors - 1; ++j) {
						for (k = j + 1; k <= indexLastLineSensors; ++k) {
							if ((detectors[j, 0] < detectors[k, 0]) ||
								((detectors[j, 0] == detectors[k, 0]) && (detectors[j, 1] > detectors[k, 1]))) {
								for (int l = 0; l <= 2; ++l) {
									detTemp=detectors[j,l];
									detectors[j,l]=detectors[k,l];
									detectors[k,l]=detTemp;
								}
							}
						}
					}

					int LsTempCounter = MainWindow.AllDevices.CounterDetectors[i, 9];
					if (LsTempCounter > 0) {
						for (j = indexFirstLineSensors; (j <= indexLastLineSensors) && (LsTempCounter > 0); ++j) {
							if (detectors[j, 2] > 0) {
								if (LsTempCounter < detectors[j, 2]) {
									detectors[j, 2] -= LsTempCounter;
									for (k = DetectorsNmbr; k > indexLastLineSensors; --k) {
										detectors[k, 1] = detectors[k - 1, 1];
										detectors[k, 0] = detectors[k - 1, 0];
										detectors[k, 2] = detectors[k - 1, 2];
									}
									indexLastLineSensors++;
									detectors[indexLastLineSensors, 0] = detectors[j, 0] + Double.Parse(MainWindow.AllDevices.ArrayDetectors[9, 2]);
									detectors[indexLastLineSensors, 1] = detectors[j, 1] + Double.Parse(MainWindow.AllDevices.ArrayDetectors[9, 3]);
									detectors[indexLastLineSensors, 2] = LsTempCounter;
									DetectorsNmbr++;
									break;
								}
								detectors[j, 0] += Double.Parse(MainWindow.AllDevices.ArrayDetectors[9, 2]);
								detectors[j, 1] += Double.Parse(MainWindow.AllDevices.ArrayDetectors[9, 3]);
								LsTempCounter -= (int)detectors[j, 2];
							}
						}
					}

					for (j = 0; j < DetectorsNmbr - 1; ++j) {
						for (k = j + 1; k < DetectorsNmbr; ++k) {
							if ((detectors[j, 0] < detectors[k, 0]) ||
								((detectors[j, 0] == detectors[k, 0]) && (detectors[j, 1] > detectors[k, 1]))) {
								for (int l = 0; l <= 2; ++l) {
									detTemp = detectors[j,l];
									detectors[j,l]=detectors[k,l];
									detectors[k,l]=detTemp;
								}
							}
						}
					}

					k = 10;
					for (j = 0; j < DetectorsNmbr; ++j) {
						if (detectors[j, 2] > 0) {
							if (k == 0) {
								LoopsFireCurrent[i] += detectors[j, 2] * detectors[j, 1];
							} else if (k >= detectors[j, 2]) {
								LoopsFireCurrent[i] += detectors[j, 2] * detectors[j, 0];
								k -= (int)detectors[j, 2];
							} else {
								LoopsFireCurrent[i] += k * detectors[j, 0];
								LoopsFireCurrent[i] += (detectors[j, 2] - k) * detectors[j, 1];
								k = 0;
							}
						}
					}
				}

				// This part runs for every loop from firstLoop to lastLoop, outside the PanelLoops
				// test, and adds to ActivatedModulesFire each time.
				j = 0;
				for (int mod = 0; mod < 22; mod++) {
					if (mod == 10 || mod == 12) {
						continue;
					}
					if (mod == 11 || mod == 13) {
						continue;
					}
					ModulesCounter = MainWindow.AllDevices.CounterModules[i, mod];
					LoopsFireCurrent[i] += ModulesCounter * modules[j, 0];
					ActivatedModulesFire += ModulesCounter;
					j++;
				}
				LoopsFireCurrent[i] += MainWindow.AllDevices.CounterAccessories[i, 0] * Double.Parse(MainWindow.AllDevices.ArrayAccessories[0, 2]);
				ActivatedModulesFire += MainWindow.AllDevices.CounterAccessories[i, 0];

				j = 0;
				for (int S = 0; S < 44; S++) {
					ModulesCounter = MainWindow.AllDevices.CounterSounders[i, S];
					LoopsFireCurrent[i] += ModulesCounter * sounders[j, 0];
					j++;
				}

				ModulesCounter = MainWindow.AllDevices.CounterAccessories[i, 1];
				// Accessory 1 uses its fire column, 2, here, as in LoopLoad.
				LoopsFireCurrent[i] += ModulesCounter * Double.Parse(MainWindow.AllDevices.ArrayAccessories[1, 2]);
			}
		}
		/// <summary>
		/// Same flow as LoopsLoad, but through LoopLoad_SIMPO; the loop count comes from the same
		/// PanelType test. Calculate calls it only for PANEL_SIMPO.
		/// </summary>
		private int LoopsLoad_SIMPO(ref double[] LoopsNormalCurrent, ref double[] LoopsFireCurrent,
			ref int ActivatedModulesNormal, ref int ActivatedModulesFire,
			int PanelLoops, int ExtenderLoops) {
			int result=Result_OK;
			int i;
			double MaxLoopCurrent;

			double currentTemp=550.0;
			if (MainWindow.AllDevices.PanelType == 0) {
				currentTemp = 650.0;
			}
			MaxLoopCurrent = currentTemp / 1.235 / 1000.0;

			MainWindow.AllDevices.BattDebugValues[pDebug].Name="MaxLoopCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=MaxLoopCurrent;
			pDebug++;

			ActivatedModulesNormal = 0;
			ActivatedModulesFire = 0;
						
			int loopsnmbr=8;
			if (MainWindow.AllDevices.PanelType == 0) {
				loopsnmbr = 8;
			} else if (MainWindow.AllDevices.PanelType == 1) {
				loopsnmbr = 4;
			} else if (MainWindow.AllDevices.PanelType == ModelHardware.PANEL_SIMPO) {
				loopsnmbr = 2;
			}

			LoopLoad_SIMPO(0, loopsnmbr - 1, ref LoopsNormalCurrent, ref LoopsFireCurrent, ref ActivatedModulesFire, PanelLoops);

			for (i = 0; i < loopsnmbr; i++) {
				LoopsNormalCurrent[i] = LoopsNormalCurrent[i] / 1000.0;
				LoopsFireCurrent[i] = LoopsFireCurrent[i] / 1000.0;

				MainWindow.AllDevices.BattDebugValues[pDebug].Name="LoopsNormalCurrent"+i;
				MainWindow.AllDevices.BattDebugValues[pDebug].Value=LoopsNormalCurrent[i];
				pDebug++;
				MainWindow.AllDevices.BattDebugValues[pDebug].Name="LoopsFireCurrent"+i;
				MainWindow.AllDevices.BattDebugValues[pDebug].Value=LoopsFireCurrent[i];
				pDebug++;

				if (LoopsNormalCurrent[i] > MaxLoopCurrent || LoopsFireCurrent[i] > MaxLoopCurrent) {
					result = Math.Min(result, i);
					LoopsNormalCurrent[i] = Math.Min(LoopsNormalCurrent[i], MaxLoopCurrent);
					LoopsFireCurrent[i] = Math.Min(LoopsFireCurrent[i], MaxLoopCurrent);
				} else {
					ModelHardware.CalcResultBatt = -1;
				}
			}
			return result;
		}
		/// <summary>
		/// Models the SIMPO loop supply as a converter whose efficiency follows the combined
		/// current of loops 0 and 1. Example: 0.07 gives an efficiency of 0.37 + 0.03 * 3 = 0.46,
		/// so 0.07 * 28.7 / 12 / 0.46 is about 0.364. Each mode is assigned only when its sum is
		/// above zero, so a zero sum leaves the value passed in.
		/// </summary>
		private void LoopsConsumption_SIMPO(ref double[] LoopsNormalCurrent, ref double[] LoopsFireCurrent,
			ref double PanelNormalCurrent, ref double PanelFireCurrent,
			int PanelLoops) {
			double cur;

			double lowCurrent = CONSUM_SIMPO_Iout[0];
			double highCurrent = CONSUM_SIMPO_Iout[2];
			double effF;
			double standbyF = LoopBoardConsArr[2];

			#region Loops (Panel)
			cur = LoopsNormalCurrent[0] + LoopsNormalCurrent[1];

			if (cur > 0.0) {
				if (cur > highCurrent) {
					effF = CONSUM_SIMPO_Eta[2];
				} else if (cur < lowCurrent) {
					effF = CONSUM_SIMPO_Eta[0];
				} else {
					effF = CONSUM_SIMPO_Eta[0] + ((cur - lowCurrent) * CONSUM_SIMPO_Eta[1]);
				}

				PanelNormalCurrent = cur * CONSUM_SIMPO_Uout / CONSUM_SIMPO_Uin / effF;
			}

			cur = LoopsFireCurrent[0] + LoopsFireCurrent[1];
			if (cur > 0.0) {
				if (cur > highCurrent) {
					effF = CONSUM_SIMPO_Eta[2];
				} else if (cur < lowCurrent) {
					effF = CONSUM_SIMPO_Eta[0];
				} else {
					effF = CONSUM_SIMPO_Eta[0] + ((cur - lowCurrent) * CONSUM_SIMPO_Eta[1]);
				}

				PanelFireCurrent = cur * CONSUM_SIMPO_Uout / CONSUM_SIMPO_Uin / effF;
			}

			// LoopBoardConsArr[2], 0.088, is added to both modes only when more than one loop
			// controller is counted.
			if (PanelLoops > 1) {
				PanelNormalCurrent += standbyF;
				PanelFireCurrent += standbyF;
			}
			#endregion

			MainWindow.AllDevices.BattDebugValues[pDebug].Name="========== SIMPO Loops ==========";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=0.0;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelNormalCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=PanelNormalCurrent;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelFireCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=PanelFireCurrent;
			pDebug++;
		}
		private void OutputsConsumption_SIMPO(ref double PanelOutsNormalCurrent, ref double PanelOutsFireCurrent) {
			double relayCurrent = CONSUM_SIMPO_RELAY;
			double efficiency=CONSUM_SIMPO_Outputs[0];
			double inputVoltage = CONSUM_SIMPO_Outputs[2];
			double outputVoltage = CONSUM_SIMPO_Outputs[1];
			
			#region Outputs (Panel)
			// The scaling 24 / 12 / 0.78 is about 2.564, and each relay adds CONSUM_SIMPO_RELAY.
			// In fire mode 0.012 is added to the outputs before scaling, so outputs of 0.1 give
			// 0.112 * 2.564, about 0.287, before relays.
			PanelOutsNormalCurrent = outPan_24V_OnDuty * outputVoltage / inputVoltage / efficiency + Relays_OnDuty*relayCurrent;
			PanelOutsFireCurrent = 0.012;
			PanelOutsFireCurrent += (outPan_FireR_OnFire + outPan_FireP_OnFire + outPan_SND_OnFire + outPan_24V_OnFire);
			PanelOutsFireCurrent = PanelOutsFireCurrent * outputVoltage/inputVoltage/efficiency + Relays_OnFire*relayCurrent;
			#endregion

			MainWindow.AllDevices.BattDebugValues[pDebug].Name="========== SIMPO Outputs ==========";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=0.0;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelOutsNormalCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=PanelOutsNormalCurrent;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelOutsFireCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=PanelOutsFireCurrent;
			pDebug++;
		}

		/// <summary>
		/// Runs one full calculation and writes its outputs to MainWindow.AllDevices and the
		/// battery view model. The order matters: inputs and panel-type fields come first,
		/// Result_OK is set before the load step, the load step runs before the consumption steps,
		/// and those run before the totals, since each step reads what the previous one wrote.
		/// </summary>
		public void Calculate() {
			int PanLoops, ExtLoops;
			double ConsumP, ConsumE, 
				PanOutsNormalCurrent, ExtOutsNormalCurrent, 
                ConsumPNormalBackLight, 
				PanOutsFireCurrent, ExtOutsFireCurrent;
			int ActivatedModulesNormal = 0, ActivatedModulesFire = 0;
			double MinBatteryCapacity, BatteryCacityForPS72, AccumCap = 0.0;
			int PS72Number = 0;
			int BatteryNumber = 0;
			double PanelCapacityWoPS72;
			int CalcResult;
			double res;
			double ConsumETotal, ConsumPTotal;
			double[] LoopsNormalCurrent = new double[8];
			double[] LoopsFireCurrent = new double[8];

			pDebug=0;

			PanLoops = GetLoops(0, 3);
			ExtLoops = GetLoops(4, 7);
			PanOutsNormalCurrent = 0.0;
			ExtOutsNormalCurrent = 0.0;
			ConsumPNormalBackLight = 0.0;
			PanOutsFireCurrent = 0.0;
			ExtOutsFireCurrent = 0.0;
			ConsumP = 0.0;
			ConsumPTotal = 0.0;
			ConsumE = 0.0;
			ConsumETotal = 0.0;

			#region Result Array init
			// AmpersPer holds the output currents in this fixed order.
			outPan_FireR_OnFire = MainWindow.AllDevices.AmpersPer[0];
			outPan_FireP_OnFire = MainWindow.AllDevices.AmpersPer[1];
			outPan_SND_OnFire = MainWindow.AllDevices.AmpersPer[2];
			outExp_SND_OnFire = MainWindow.AllDevices.AmpersPer[3];
			outPan_24V_OnDuty = MainWindow.AllDevices.AmpersPer[4];
			outPan_24V_OnFire = MainWindow.AllDevices.AmpersPer[5];
			outExp_24V_OnDuty = MainWindow.AllDevices.AmpersPer[6];
			outExp_24V_OnFire = MainWindow.AllDevices.AmpersPer[7];
			
			Relays_OnFire = MainWindow.AllDevices.CounterPer[0];
			RedundantNetworkBoard_OnDuty = MainWindow.AllDevices.CounterPer[2];

			// The standby relay count is fixed at 0, so only fire-mode relays come from the
			// counters.
			Relays_OnDuty = 0;

			#endregion

			// The user's battery inputs replace the field start values; the backlight time is
			// bounded further down.
			time_OnDuty =  MainWindow.AllDevices.InputsBattery[ ModelHardware.BATTERY_ON_DUTY ];
			time_OnDuty_Backlight =  MainWindow.AllDevices.InputsBattery[ ModelHardware.BATTERY_ON_DUTY_BACKLIGHT ];
			this.time_OnFire =  MainWindow.AllDevices.InputsBattery[ ModelHardware.BATTERY_ON_FIRE ];

			// Double.Parse throws if the displayed capacity text is not a number in the current
			// culture, which happens before anything is written to AllDevices.
			MainWindow.AllDevices.OneBattCapacity = Double.Parse(MainWindow.ObjViewModelBattery.displayAccumCapacity);
			switch(MainWindow.AllDevices.PanelType) {
			case 1:
				this.CONSUM_Panel = ModelBattCalc.CONSUM_Panel_Arr[1];
				this.LoopBoardCons = ModelBattCalc.LoopBoardConsArr[1];
				this.CONSUM_Backlight = ModelBattCalc.CONSUM_Backlight_Arr[1];
				this.CONSUM_Buzzer = ModelBattCalc.CONSUM_Buzzer_Arr[1];
				this.CONSUM_LED = ModelBattCalc.CONSUM_LED_Arr[1];
				this.Pan_C1 = Pan_C1_Arr[1];
				// This overwrites the user's fire-zone count with the fixed value for the panel
				// type. PanelZones_OnFire is read after this switch, so the current run uses it.
				MainWindow.AllDevices.CounterPer[1] = ModelBattCalc.FireZones_Pan[1];
				break;

			case ModelHardware.PANEL_SIMPO:
				this.CONSUM_Panel = ModelBattCalc.CONSUM_Panel_Arr[2];
				this.LoopBoardCons = ModelBattCalc.LoopBoardConsArr[2];
				this.CONSUM_Backlight = ModelBattCalc.CONSUM_Backlight_Arr[2];
				this.CONSUM_Buzzer = ModelBattCalc.CONSUM_Buzzer_Arr[2];
				this.CONSUM_LED = ModelBattCalc.CONSUM_LED_Arr[2];
				this.Pan_C1 = Pan_C1_Arr[2];
				MainWindow.AllDevices.CounterPer[1] = ModelBattCalc.FireZones_Pan[2];
				// For SIMPO the backlight time is capped by both the column-1 value of its
				// BATTERY_MIN_DEF_MAXES row and the on-duty time.
				time_OnDuty_Backlight = Math.Min(time_OnDuty_Backlight, Math.Min(ModelHardware.BATTERY_MIN_DEF_MAXES[ ModelHardware.BATTERY_ON_DUTY_BACKLIGHT, 1 ], MainWindow.AllDevices.InputsBattery[ ModelHardware.BATTERY_ON_DUTY ]));
				break;

			default:
				this.CONSUM_Panel = ModelBattCalc.CONSUM_Panel_Arr[0];
				this.LoopBoardCons = ModelBattCalc.LoopBoardConsArr[0];
				this.CONSUM_Backlight = ModelBattCalc.CONSUM_Backlight_Arr[0];
				this.CONSUM_Buzzer = ModelBattCalc.CONSUM_Buzzer_Arr[0];
				this.CONSUM_LED = ModelBattCalc.CONSUM_LED_Arr[0];
				this.Pan_C1 = Pan_C1_Arr[0];
				MainWindow.AllDevices.CounterPer[1] = ModelBattCalc.FireZones_Pan[0];
				break;
			}
			PanelZones_OnFire = MainWindow.AllDevices.CounterPer[1];

			// Result_OK must be set before the load methods run, because they return the value
			// current at their entry. It is one past the last loop index, so every overloaded
			// loop they return lies below it.
			Result_OK = LoopsNormalCurrent.Length;

			if(MainWindow.AllDevices.PanelType != ModelHardware.PANEL_SIMPO) {
				#region Loops consumption (normal and fire mode)
				CalcResult = LoopsLoad(ref LoopsNormalCurrent, ref LoopsFireCurrent, 
					ref ActivatedModulesNormal, ref ActivatedModulesFire,
					PanLoops, ExtLoops);
				#endregion
			} else {
				#region Loops consumption SIMPO (normal and fire mode)
				CalcResult = LoopsLoad_SIMPO(ref LoopsNormalCurrent, ref LoopsFireCurrent, 
					ref ActivatedModulesNormal, ref ActivatedModulesFire,
					PanLoops, ExtLoops);
				#endregion
			}
			// On an overload the run stops here. The loop is flagged in result and in
			// CalcResultBatt, and none of the consumption or capacity outputs below are written,
			// so they keep the values they held.
			if(CalcResult < Result_OK) {
				result[CalcResult] = ModelHardware.AllCalcResults.ERROR_OVERLOAD;
				ModelHardware.CalcResultBatt = CalcResult;
				return;
			}
			ModelHardware.CalcResultBatt = -1;

			if(MainWindow.AllDevices.PanelType != ModelHardware.PANEL_SIMPO) {
				#region					Loops consumption
				// ConsumP and ConsumE receive panel and extender standby current, and ConsumPTotal
				// and ConsumETotal receive fire current. All start at 0 because LoopsConsumption
				// adds to them.
				this.LoopsConsumption( ref LoopsNormalCurrent, ref LoopsFireCurrent, 
					ref ConsumP, ref ConsumE, 
					ref ConsumPTotal, ref ConsumETotal,
					PanLoops, ExtLoops );

				this.OutputsConsumption( ref PanOutsNormalCurrent, ref ExtOutsNormalCurrent, ref PanOutsFireCurrent, ref ExtOutsFireCurrent );
				#endregion
			} else {
				#region					Loops consumption
				this.LoopsConsumption_SIMPO( ref LoopsNormalCurrent, ref LoopsFireCurrent, 
					ref ConsumP, ref ConsumPTotal, PanLoops );

				this.OutputsConsumption_SIMPO( ref PanOutsNormalCurrent, ref PanOutsFireCurrent );
				#endregion
			}
			// Panel standby adds the output currents and the panel's own current. A redundant
			// network board adds 0.047 here and again to the fire total.
			ConsumP += PanOutsNormalCurrent + this.CONSUM_Panel;
			if(RedundantNetworkBoard_OnDuty > 0) {
				ConsumP += CONSUM_RedundantNetwork;
			}
			// OutputsConsumption adds CONSUM_LED together with the relays, so here it is added
			// only when no standby relay is counted. The fire branch below applies the same rule
			// with Relays_OnFire and ActivatedModulesFire.
			if(Relays_OnDuty == 0) {
				if(ActivatedModulesNormal > 0) {
					ConsumP += CONSUM_LED;
				}
			}

			// Standby with backlight adds the backlight and buzzer currents and is charged only
			// for the backlight share of the standby time.
			ConsumPNormalBackLight = ConsumP + this.CONSUM_Backlight + this.CONSUM_Buzzer;
			// Non-SIMPO fire adds CONSUM_LED, backlight, buzzer, CONSUM_IiAllOutputs and 0.0005
			// per zone. SIMPO fire adds CONSUM_SIMPO_FIRE, backlight and CONSUM_LED per zone, so
			// 16 zones give 16 * 0.00325 = 0.052.
			if(MainWindow.AllDevices.PanelType != ModelHardware.PANEL_SIMPO) {
				ConsumPTotal += PanOutsFireCurrent + this.CONSUM_Panel + this.CONSUM_LED;
				ConsumPTotal += this.CONSUM_Backlight + this.CONSUM_Buzzer + CONSUM_IiAllOutputs;
				ConsumPTotal += (PanelZones_OnFire * CONSUM_IiZoneLED);
			} else {
				ConsumPTotal += PanOutsFireCurrent + this.CONSUM_Panel;
				ConsumPTotal += CONSUM_SIMPO_FIRE + this.CONSUM_Backlight;
				ConsumPTotal += (PanelZones_OnFire * CONSUM_LED);
			}
			if(Relays_OnFire == 0) {
				if(ActivatedModulesFire > 0) {
					ConsumPTotal += CONSUM_LED;
				}
			}
			if(RedundantNetworkBoard_OnDuty > 0) {
				ConsumPTotal += CONSUM_RedundantNetwork;
			}

			// Both extender modes add CONSUM_Extender. For SIMPO no extender method runs, so both
			// totals are just 0.061.
			ConsumE += ExtOutsNormalCurrent + CONSUM_Extender;
			ConsumETotal += ExtOutsFireCurrent + CONSUM_Extender;

			MainWindow.AllDevices.BattDebugValues[pDebug].Name="========== Total consumption ==========";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=0.0;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelNormalCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=ConsumP;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelNormalBackLightCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=ConsumPNormalBackLight;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelFireCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=ConsumPTotal;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="ExtenderNormalCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=ConsumE;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="ExtenderFireCurrent";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=ConsumETotal;
			pDebug++;

			// Stays 0 for SIMPO, which does not compute it.
			PanelCapacityWoPS72 = 0.0;
			// The backlight time is raised to at least column 0 of its BATTERY_MIN_DEF_MAXES row
			// for every panel type. For SIMPO this comes after the cap above, so this bound wins
			// if the two conflict.
			if (this.time_OnDuty_Backlight<ModelHardware.BATTERY_MIN_DEF_MAXES[ModelHardware.BATTERY_ON_DUTY_BACKLIGHT, 0]) {
				this.time_OnDuty_Backlight=ModelHardware.BATTERY_MIN_DEF_MAXES[ModelHardware.BATTERY_ON_DUTY_BACKLIGHT, 0];
			}
			double battCapacity = MainWindow.AllDevices.OneBattCapacity;
			double enReq_14544 = ModelBattCalc.CONSUM_EN5414coef;
			// The capacity one PS72 needs over both periods, e.g. times 24 and 0.5 give 24.5 *
			// 0.030 = 0.735.
			BatteryCacityForPS72 = (this.time_OnDuty + time_OnFire) * CONSUM_PS72;

			if(MainWindow.AllDevices.PanelType == ModelHardware.PANEL_SIMPO ) {
				// SIMPO gets no PS72 or extra batteries. Example with times 24, 0.5 and 0.5 and
				// currents 0.2, 0.3 and 0.5: (23.5 * 0.2 + 0.5 * 0.3 + 1.75 * 0.5 * 0.5) * 1.25 =
				// 5.2875 * 1.25, about 6.61.
				double simpoConsIncrWOBacklight = (this.time_OnDuty - this.time_OnDuty_Backlight);
				simpoConsIncrWOBacklight *= ConsumP;
				double ConsumPForBackLight = this.time_OnDuty_Backlight * ConsumPNormalBackLight;
				double kpkConsumption = 1.75 * time_OnFire * ConsumPTotal;
				MinBatteryCapacity = simpoConsIncrWOBacklight + ConsumPForBackLight + kpkConsumption;
				MinBatteryCapacity *= enReq_14544;
			} else {
				PanelCapacityWoPS72 = (this.time_OnDuty - time_OnDuty_Backlight )*ConsumP + this.time_OnDuty_Backlight*ConsumPNormalBackLight + time_OnFire*ConsumPTotal;
				// res is the n that solves 1.25 * (PC + n * P) = B + 2 * n * B, where B is one
				// battery, PC the line above and P BatteryCacityForPS72. Each PS72 adds 2B of
				// capacity and 1.25P of need. Example with B 7, PC 20 and P 0.735: 18 / 13.08125
				// is about 1.376, so two PS72 units.
				res = (enReq_14544 * PanelCapacityWoPS72 - battCapacity) / (2 * battCapacity - enReq_14544 * BatteryCacityForPS72);
				PS72Number = (int)Math.Ceiling(res);
				if (PS72Number<res) {
					PS72Number++;
				}
				// Continuing the example, 1.25 * (20 + 2 * 0.735) = 26.8375, and 26.8375 / 7 =
				// 3.83 gives BatteryNumber 3 after the decrement, so AccumCap is 28. BatteryNumber
				// counts batteries beyond the first: an exact 4.0 also gives 3, and a non-positive
				// need is clamped to 0.
				MinBatteryCapacity = enReq_14544 * (PanelCapacityWoPS72 + (PS72Number * BatteryCacityForPS72));
				res = MinBatteryCapacity / battCapacity;
				BatteryNumber = (int)Math.Ceiling(res);
				if (BatteryNumber >= res) {
					BatteryNumber--;
				}
				if (BatteryNumber < 0) {
					BatteryNumber = 0;
				}
				AccumCap = BatteryNumber * battCapacity + battCapacity;
			}
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="====== Battery capacity - Panel =======";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=0.0;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelMinBatteryCapacityWoPS72";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=PanelCapacityWoPS72;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="BatteryCacityForPS72";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=BatteryCacityForPS72;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelMinBatteryCapacity";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=MinBatteryCapacity;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelRealBatteryCapacity";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=AccumCap;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelPS72Number";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=PS72Number;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="PanelPS72BatteryNumber";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=BatteryNumber;
			pDebug++;

			// The extender charges the whole on-duty time at ConsumE, with no backlight split,
			// then repeats the panel's PS72 and battery steps.
			double ExtenderCapacityWoPS72 = this.time_OnDuty;
			ExtenderCapacityWoPS72 = ExtenderCapacityWoPS72 * ConsumE + time_OnFire * ConsumETotal;
			res = (enReq_14544 * ExtenderCapacityWoPS72 - battCapacity) / (2 * battCapacity - enReq_14544 * BatteryCacityForPS72);
			int PS72Number1 = (int)Math.Ceiling(res);
			if (PS72Number1<res) {
				PS72Number1++;
			}
			double MinBatteryCapacity1 = enReq_14544 * (ExtenderCapacityWoPS72 + (PS72Number1 * BatteryCacityForPS72));
			res = MinBatteryCapacity1 / battCapacity;
			int BatteryNumber1 = (int)Math.Ceiling(res);
			if (BatteryNumber1 >= res) {
				BatteryNumber1--;
			}
			if (BatteryNumber1 < 0) {
				BatteryNumber1 = 0;
			}
			double AccumCap1 = (BatteryNumber1 + 1) * battCapacity;

			// Index 0 of these arrays is the panel and index 1 the extender.
			MainWindow.AllDevices.AccumCap[0] = PanelCapacityWoPS72;
			MainWindow.AllDevices.AccumCapPS[0] = MinBatteryCapacity;
			MainWindow.AllDevices.AccumCapPSx1[0] = BatteryCacityForPS72;
			MainWindow.AllDevices.AccumCap[1] = ExtenderCapacityWoPS72;
			MainWindow.AllDevices.AccumCapPS[1] = MinBatteryCapacity1;
			MainWindow.AllDevices.AccumCapPSx1[1] = BatteryCacityForPS72;

			// The required capacity is rounded up. For SIMPO the display field becomes 2.0 when
			// this exceeds one battery's capacity and 0.0 otherwise; other types and the extender
			// always get 0.0.
			MainWindow.AllDevices.BattCapacityCalc[0] = Math.Ceiling(MinBatteryCapacity);
			if(MainWindow.AllDevices.PanelType == ModelHardware.PANEL_SIMPO ) {
				if(MainWindow.AllDevices.BattCapacityCalc[0] > battCapacity) {
					MainWindow.ObjViewModelBattery._displayPanelMinBatteryCapacity = 2.0;
				} else {
					MainWindow.ObjViewModelBattery._displayPanelMinBatteryCapacity = 0.0;
				}
			} else {
				MainWindow.ObjViewModelBattery._displayPanelMinBatteryCapacity = 0.0;
			}
			MainWindow.AllDevices.BattModulesCalc[0] = PS72Number;
			MainWindow.AllDevices.BattAccumPS72Calc[0] = BatteryNumber;
			MainWindow.AllDevices.BattCapacityCalc[1] = Math.Ceiling(MinBatteryCapacity1);
			MainWindow.ObjViewModelBattery._displayExtenderMinBatteryCapacity = 0.0;
			MainWindow.AllDevices.BattModulesCalc[1] = PS72Number1;
			MainWindow.AllDevices.BattAccumPS72Calc[1] = BatteryNumber1;

			MainWindow.AllDevices.BattDebugValues[pDebug].Name="======= Battery capacity - Extender =======";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=0.0;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="ExtenderMinBatteryCapacityWoPS72";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=ExtenderCapacityWoPS72;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="BatteryCacityForPS72";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=BatteryCacityForPS72;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="ExtenderMinBatteryCapacity";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=MinBatteryCapacity1;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="ExtenderRealBatteryCapacity";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=AccumCap1;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="ExtenderPS72Number";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=PS72Number1;
			pDebug++;
			MainWindow.AllDevices.BattDebugValues[pDebug].Name="ExtenderPS72BatteryNumber";
			MainWindow.AllDevices.BattDebugValues[pDebug].Value=BatteryNumber1;
			pDebug++;

			// The fire-mode totals are written last, after every other result.
			MainWindow.AllDevices.ConsumptionTotalPan=ConsumPTotal;
			MainWindow.AllDevices.ConsumptionTotalExt = ConsumETotal;
		}
		#endregion
	}
}
