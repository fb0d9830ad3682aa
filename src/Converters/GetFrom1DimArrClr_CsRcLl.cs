using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace LoopCalc.Converters
{
    /// <summary>
    /// Multibinding converter for CASE STUDIES: Receives the Case Study ID and the color arrays of case study properties
    ///     and returns one brush from the selected case study
    /// </summary>
    public class GetFrom1DimArrClr_CsRcLl : System.Windows.Data.IMultiValueConverter
    {
        #region Convert
        /// <summary>
        /// Returns a brush for the selected column and row. It falls back to Transparent for
        /// missing or non-string input and for rows 8 and above.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] = selected column ID (string) of case study. If not valid -> return transparent
            if (values[0] == null) { return Brushes.Transparent; }

            // parameter (output) must be a string and the selection string (input) must be longer than 0 characters and is a string
            // if not -> return transparent
            if (!(parameter is string && values[0].ToString().Length > 0 && (values[0] is string))) { return Brushes.Transparent; }

            // convert parameter (output) of xaml to row ID
            int rowID = int.Parse((string)parameter);

            // convert from (selected) column string to column ID
            int colID = int.Parse((string)values[0]);

            // return transparent if rowID not valid ( > rowCount -1 )
            if (rowID >= 8) { return Brushes.Transparent; }

            // Get the 2D-ARRAYS from the multibinding
            SolidColorBrush[][] tBackground = (SolidColorBrush[][])values[1];
            // values[1] and values[2] must be SolidColorBrush[][] indexed as [row][column]. Any
            // other type throws InvalidCastException.
            SolidColorBrush[][] tForeground = (SolidColorBrush[][])values[2];

            // set item that will be returned from multibinding
            // columns 0 and 1 are read from tBackground, all other columns from tForeground
            SolidColorBrush brush;
            // Columns 0 and 1 take their own background entry. Every higher column shares column 0
            // of the foreground table.
            if (colID < 2)
            {
                // For example, colID 1 and rowID 3 give tBackground[3][1].
                brush = tBackground[rowID][colID];
            }
            else
            {
                // For example, colID 5 and rowID 3 give tForeground[3][0]. Any colID of 2 or more
                // gives the same brush.
                brush = tForeground[rowID][0];
            }

            return brush;  // This is one brush for the corresponding selected case study
        }
        #endregion
        #region ConvertBack
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each element is null, so the sources receive null for every target.
            return new Brushes[targetTypes.Length];
        }
        #endregion
    }
}
