/*
 * Checks ModelHardware's static parsers and its operand validator, then an InitHardware call on a
 * fresh instance. Before any test touches ModelHardware, the module initializer fixes the culture.
 * ValidateOperand and InitHardware write into ModelLoopCalc's static result arrays, so those tests
 * first fill the slot they check with an error, and a reset shows up as a change to zero.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using LoopCalc.Models;
using Xunit;

namespace LoopCalc.Tests
{
    /// <summary>
    /// The input checks and the reset of ModelHardware: they decide whether a typed value reaches
    /// the calculations. The program reads the decimal separator of the current culture once, so
    /// every test runs under one culture with ',' as its separator.
    /// </summary>
    public class ModelHardwareTests
    {
        /// <summary>
        /// A module initializer runs once when the test assembly loads, before any test code, so
        /// the separator is in place before ModelHardware first reads it.
        /// </summary>
        [ModuleInitializer]
        internal static void UseCommaCulture()
        {
            // InvariantCulture is read-only, so setting its separator directly would throw; the
            // clone is a writable copy.
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ",";
            // The default covers threads the test runner starts later, while CurrentCulture covers
            // the thread running this initializer.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.CurrentCulture = culture;
        }

        /// <summary>
        /// "1.5" fails only because '.' is not this culture's separator, while a lone "," and
        /// "1,5,2" fail as malformed numbers.
        /// </summary>
        [Theory]
        [InlineData("1,5", true)]
        [InlineData("12", true)]
        [InlineData("1.5", false)]
        [InlineData(",", false)]
        [InlineData("1,5,2", false)]
        [InlineData("", false)]
        public void IsValidDoubleTakesTheCultureSeparatorOnly(string text, bool valid)
        {
            Assert.Equal(valid, ModelHardware.IsValidDouble(text));
        }

        [Theory]
        [InlineData("250", true)]
        [InlineData("1,5", false)]
        [InlineData("", false)]
        public void IsValidIntTakesDigitsOnly(string text, bool valid)
        {
            Assert.Equal(valid, ModelHardware.IsValidInt(text));
        }

        /// <summary>
        /// Unlike IsValidDouble, this accepts '.' as well, and it returns 0.0 rather than throwing
        /// on empty or separator-only text.
        /// </summary>
        [Theory]
        [InlineData("1.5", 1.5)]
        [InlineData("1,5", 1.5)]
        [InlineData("", 0.0)]
        [InlineData(",", 0.0)]
        public void String2DoubleTakesEitherSeparatorAndNeverThrows(string text, double value)
        {
            Assert.Equal(value, ModelHardware.String2Double(text));
        }

        [Theory]
        [InlineData("2,5", true)]
        [InlineData("2.5", true)]
        [InlineData("", false)]
        [InlineData("x", false)]
        public void ValidateOperandSetsTheLoopResult(string text, bool valid)
        {
            // With the slot preset to a nonzero error, a valid operand must clear it to 0 and an
            // invalid one must leave it nonzero.
            ModelLoopCalc.CalcResults[3] = ModelHardware.AllCalcResults.ERROR_OVERLOAD;
            ModelHardware.ValidateOperand(3, text);
            Assert.Equal(valid, (int)ModelLoopCalc.CalcResults[3] == 0);
        }

        [Fact]
        public void InitHardwareResetsTheInputsAndSetsThePanelLimits()
        {
            var hardware = new ModelHardware();
            // Loop 2 and the battery input get nonzero values, and MaxWEA gets 1, so each
            // assertion can tell the reset apart from the earlier state.
            hardware.CounterDetectors[2, 1] = 12;
            hardware.CountAllDevices[2] = 12;
            hardware.RcInput[2] = 100;
            hardware.CableLenTo1stDeviceA[2] = 50;
            hardware.ToneType[2] = 3;
            hardware.LoopLenD1[2] = 500;
            hardware.InputsBattery[(int)InputsBattery.fire] = 3;
            hardware.MaxWEA = 1;
            ModelLoopCalc.PrevCalcResults[2] = ModelHardware.AllCalcResults.ERROR_OVERLOAD;

            hardware.PanelType = ModelHardware.PANEL_SIMPO;
            hardware.InitHardware(ModelHardware.PANEL_SIMPO);

            Assert.Equal(0, hardware.CounterDetectors[2, 1]);
            Assert.Equal(0, hardware.CountAllDevices[2]);
            // The reset does not zero everything: this cable length and tone type, and the fire
            // battery input, get fixed defaults instead.
            Assert.Equal(39, hardware.RcInput[2]);
            Assert.Equal((int)ModelSounder.ToneTypes.Pulses, hardware.ToneType[2]);
            Assert.Equal(0, hardware.LoopLenD1[2]);
            Assert.Equal(0, (int)ModelLoopCalc.PrevCalcResults[2]);
            Assert.Equal(10, hardware.CableLenTo1stDeviceA[2]);
            Assert.Equal(ModelHardware.BATTERY_MIN_DEF_MAXES[ModelHardware.BATTERY_ON_FIRE, (int)rangeDefMinMax.def], hardware.InputsBattery[(int)InputsBattery.fire]);
            // MaxWEA must be recomputed above 1, while WEAs times devices per WEA stays within
            // DevNumb.
            Assert.True(hardware.MaxWEA * hardware.MaxDevPerWEA <= ModelHardware.DevNumb && hardware.MaxWEA > 1);
            int zones = (int)ModelPeriphery.Peripheries.Fire_Zones, max = (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI;
            Assert.Equal(ModelHardware.MAX_FireZones[ModelHardware.PANEL_SIMPO], hardware.PERIPHERY_MINIMAXES[zones, max]);
            Assert.Equal(ModelHardware.MAX_SND[ModelHardware.PANEL_SIMPO], hardware.PERIPHERY_MINIMAXES[(int)ModelPeriphery.Peripheries.Pan_SND_OnFire, max]);

            // Re-initialising for panel 0 shows that the zone limit follows the panel passed,
            // rather than staying at SIMPO's value.
            hardware.PanelType = 0;
            hardware.InitHardware(0);
            Assert.Equal(ModelHardware.MAX_FireZones[0], hardware.PERIPHERY_MINIMAXES[zones, max]);
        }
    }
}
