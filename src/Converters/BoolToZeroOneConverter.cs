using System;

namespace LoopCalc.Converters
{
    /// <summary>
    /// Converter between a check box and a counter text that holds "0" or "1" (the redundant network board)
    /// </summary>
    public class BoolToZeroOneConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// "1" ticks the box; any other text leaves it unticked.
        /// </summary>
        public object Convert(Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return (value is string) && ((string)value == "1");
        }
        /// <summary>
        /// A ticked box gives "1", an unticked one "0", so that the counter parses as an integer.
        /// </summary>
        public object ConvertBack(Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return ((value is bool) && ((bool)value == true)) ? "1" : "0";
        }
    }
}
