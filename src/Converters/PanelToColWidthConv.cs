/*
 * Turns a bool into a star-sized grid column width: false gives the width from the parameter (80
 * by default), and true collapses the column to zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LoopCalc.Converters
{
    public class PanelToColWidthConv : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double colWidth = 80;
            // Set width with parameter if converter requested
            if (parameter != null)
            {
                // A parameter that is not an integer string makes int.Parse throw.
                colWidth = int.Parse((string)parameter);
            }

            // Make sure that the returned value is a double
            if (!(value is bool)) { return colWidth; }
            // With parameter "120", false gives 120* and true gives 0*.
            return ((bool) value) == false ? new GridLength(colWidth, GridUnitType.Star) : new GridLength(0, GridUnitType.Star);
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
