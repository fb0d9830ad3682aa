using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LoopCalc.Converters
{
    /// <summary>
    /// Multibinding converter for CASE STUDIES: Receives the Case Study ID and the text array of case study properties
    ///     and returns one case property from the selected case study
    /// </summary>
    public class GetFrom1DimArrStr_CsRcLl : System.Windows.Data.IMultiValueConverter
    {
        #region Convert
        /// <summary>
        /// Returns one text from the per-column text arrays. values[0] is the selected column ID as
        /// a string, and the parameter is the row ID as a string. A non-numeric string in either
        /// makes int.Parse throw.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] = selected column ID (string) of case study. If not valid -> return empty
            if (values[0] == null) { return string.Empty; }

            // parameter (output) must be a string and the selection string (input) must be longer than 0 characters and is a string
            // if not -> return empty. Otherwise the value will show in the textblock e.g. "value 0" if selection is empty
            if (!(parameter is string && values[0].ToString().Length > 0 && (values[0] is string))) { return string.Empty; }

            // convert parameter (output) of xaml to row ID
            int rowID = int.Parse((string)parameter);

            // convert from (selected) column string to column ID
            int colID = int.Parse((string)values[0]);

            // return empty if rowID not valid ( > rowCount -1 )
            if (rowID >= 8) { return string.Empty; }
            
            // collect string[] from multibinding
            string[] itemStrArray = (string[])values[1];

            // set item that will be returned from multibinding
            string item = string.Empty;
            // The text is read from binding value colID + 1, so colID is bounded by the number of
            // binding values.
            if (colID + 1 < values.Length)
            {
                // Each column's texts come as a separate binding value starting at values[1]. For
                // example, colID 2 with parameter "5" reads values[3][5].
                item = ((string[])values[colID + 1])[rowID];
            }

            // Stays empty when no binding value holds the texts of column colID.
            return item;  // This is one text of the corresponding selected case study
        }
        #endregion
        #region ConvertBack
        /// <summary>
        /// Pushes the displayed text back unchanged to every binding source.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            int length = targetTypes.Length;
            // One entry per bound source, so WPF gets an array matching targetTypes.
            var stringValues = new string[length];
            for (int i = 0; i < length; i++)
            {
                stringValues[i] = (string)value;
            }

            // Returned as object[] by array covariance. The elements remain strings.
            return stringValues;
        }
        #endregion
    }
}
