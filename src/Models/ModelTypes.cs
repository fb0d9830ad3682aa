namespace LoopCalc.Models
{
	/// <summary>
	/// Battery results come in pairs: index DIRECT is the panel and SWITCHED the extender
	/// (ModelHardware.AccumCap, BattCapacityCalc and the matching display arrays).
	/// </summary>
	public static class ModelBattery
	{
		public enum Distances
		{
			DIRECT = 0,
			SWITCHED = 1
		}
	}

	public static class ModelCable
	{
		/// <summary>
		/// The three length inputs of a loop: the loop length (LoopLenInput) and the two lead-in
		/// cables from the panel to the first device of each side (CableLenTo1stDeviceA/B).
		/// GroupsLength is their number and sizes the loop-length colour arrays.
		/// </summary>
		public enum Distances
		{
			LOOP_LENGTH = 0,
			SEC_TO_D2 = 1,
			SEC_TO_D1 = 2,
			GroupsLength = 3
		}

		/// <summary>
		/// The two cable inputs of a loop: cross-section (mm²) or resistance Rc (Ω/km). Types is
		/// their number and sizes the cross-section colour arrays.
		/// </summary>
		public enum CrossSection
		{
			CS = 0,
			RC = 1,
			Types = 2
		}
	}

	public static class ModelPeriphery
	{
		/// <summary>
		/// The periphery inputs, in the order of ModelHardware.AmpersPer (0 to 7, in A) and
		/// CounterPer (Fire_Relay - 8 onward, counts). Also the rows of PERIPHERY_MINIMAXES.
		/// </summary>
		public enum Peripheries
		{
			Pan_FireR_OnFire = 0,
			Pan_FireP_OnFire = 1,
			Pan_SND_OnFire = 2,
			Ext_SND_OnFire = 3,
			Pan_24V_OnDuty = 4,
			Pan_24V_OnFire = 5,
			Ext_24V_OnDuty = 6,
			Ext_24V_OnFire = 7,
			Fire_Relay = 8,
			Fire_Zones = 9,
			Redundant_Network = 10,
			Number = 11
		}
	}

	public static class ModelSounder
	{
		/// <summary>
		/// Tone types run from 1 to 32. Pulses (27) is the default, and paired sounder rows keep
		/// their count in the even slot only for this tone.
		/// </summary>
		public enum ToneTypes
		{
			Pulses = 27
		}
	}

	/// <summary>
	/// Index of the two WEA limit inputs (MaxWEA and MaxDevPerWEA).
	/// </summary>
	public enum MaxWeaPerDevEnum
	{
		wea = 0,
		perwea = 1
	}

	/// <summary>
	/// Index of the battery time inputs, the same as ModelHardware.BATTERY_ON_DUTY,
	/// BATTERY_ON_DUTY_BACKLIGHT and BATTERY_ON_FIRE.
	/// </summary>
	public enum InputsBattery
	{
		batIn = 0,
		batRealBackL = 1,
		fire = 2
	}

	/// <summary>
	/// Input group numbers of the battery view's Tags (ViewModelLoopCalc.INPUT_BATTERY,
	/// INPUT_WEA_SETUP, INPUT_BATT_CAPACITY); mpsu is the first WEA module column of
	/// ModelHardware.CounterModules.
	/// </summary>
	public enum InputsNum
	{
		bac = 7,
		batControl = 10,
		accum = 11,
		mpsu = 18
	}

	/// <summary>
	/// Slot of MainWindow.TabsTextPrev that holds the last valid battery input.
	/// </summary>
	public enum HardwareTab
	{
		_battery = 7
	}

	/// <summary>
	/// The no-error value of ModelHardware.AllCalcResults.
	/// </summary>
	public enum LoopCalcResult
	{
		pass = 0
	}

	/// <summary>
	/// Columns of ModelHardware.BATTERY_MIN_DEF_MAXES.
	/// </summary>
	public enum rangeDefMinMax
	{
		min = 0,
		def = 1,
		max = 2
	}

	/// <summary>
	/// Rows of ModelHardware.ArrayDetectors and columns of CounterDetectors. FRIFRL is the remote
	/// indicator, which is not counted as a loop device.
	/// </summary>
	public enum DEV_DET
	{
		T110 = 0,
		T110_IS = 1,
		S130 = 2,
		S130_IS = 3,
		M140 = 4,
		M140_IS = 5,
		MCP150 = 6,
		MCP150_IS = 7,
		GAS_Det = 8,
		FRIFRL = 9
	}

	public static class Define_Constants_LoopCalc
	{
		/// <summary>
		/// Columns of ModelHardware.PERIPHERY_MINIMAXES.
		/// </summary>
		public enum MINI_MAXI_Indexes
		{
			MINI = 0,
			MAXI = 1
		}
	}

	/// <summary>
	/// Imported by MainWindow.LoadAndExport.xaml.cs; it holds no members.
	/// </summary>
	public static class GlobalVariables
	{
	}
}

namespace LoopCalc.Constants
{
	/// <summary>
	/// Argument values of ViewLineFull.CheckResult_LL and CheckResult_CS.
	/// </summary>
	public static class DataContract
	{
		/// <summary>
		/// Which cable input the longest loop was calculated from.
		/// </summary>
		public enum EquivalLengthCounterIndex
		{
			CrossSecCounter = 0,
			ResistanceCounter = 1
		}

		/// <summary>
		/// Which result is checked: D1 (class A) or D2 (class B).
		/// </summary>
		public enum DetonatorCounterIndex
		{
			DetonatorCounter_D1 = 0,
			DetonatorCounter_D2 = 1
		}
	}
}
