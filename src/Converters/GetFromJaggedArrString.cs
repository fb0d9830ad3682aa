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
    public class GetFromJaggedArrString : System.Windows.Data.IMultiValueConverter
    {
        #region Convert
        /// <summary>
        /// Picks one display text for a case study. values[0] is the case study ID, the parameter
        /// is the row index, and values[1] is string[][] indexed [case][row].
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // return empty if the input are not strings
            if (values[0] == null || values[1] == null) { return string.Empty; }
            // Non-string input gives empty text instead of an exception from int.Parse.
            if (!(parameter is string && values[0] is string)) { return string.Empty; }

            // convert values[0] (selected caseStudyID) of xaml to csID
            int csID = int.Parse((string)values[0]);

            // Convert row index from xaml parameter [ce0 = 0 etc] to number
            int rowIndexCsvDisplay = int.Parse((string)parameter);

            // return empty string if caseStudyID not valid
            if (csID >= 8) { return string.Empty; }

            // Read case study displayValues for case study ID csID
            return ((string[][])values[1])[csID][rowIndexCsvDisplay];
        }
        #endregion
        #region ConvertBack
        /// <summary>
        /// Sends null to each source, because the new string[] holds only nulls.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Return sink values
            return new string[targetTypes.Length];
        }
        #endregion
    }
}
