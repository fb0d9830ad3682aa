using System;
using System.Windows;

namespace LoopCalc.Converters
{
    /// <summary>
    /// Multibinding converter for the per-loop arrays that are never written back (brushes, flags,
    ///     borders, and the texts whose source setter takes no null):
    ///     values[0] is the chosen loop, values[1] the array indexed [loop][row] with the row as the
    ///     parameter, or indexed [loop] with no parameter
    /// </summary>
    public class GetFromJaggedArrValue : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Returns the element of the chosen loop; a flag becomes a Visibility and a width a Thickness
        /// when the target asks for one.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(values[0] is string && values[1] is Array)) { return DependencyProperty.UnsetValue; }
            int loop = int.Parse((string)values[0]);
            if (loop >= 8) { return DependencyProperty.UnsetValue; }
            object value = ((Array)values[1]).GetValue(loop);
            if (parameter is string) { value = ((Array)value).GetValue(int.Parse((string)parameter)); }
            if (targetType == typeof(Visibility) && value is bool) { return (bool)value ? Visibility.Visible : Visibility.Collapsed; }
            if (targetType == typeof(Thickness) && value is int) { return new Thickness((int)value); }
            return value;
        }
        /// <summary>
        /// Sends nothing back (Binding.DoNothing for every source): the code-behind writes the arrays.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            object[] sinkValues = new object[targetTypes.Length];
            for (int i = 0; i < sinkValues.Length; i++) sinkValues[i] = System.Windows.Data.Binding.DoNothing;
            return sinkValues;
        }
    }
}
