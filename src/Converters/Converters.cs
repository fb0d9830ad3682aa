using System;
using System.Windows.Media;
using System.Windows;
using LoopCalc.Models;

namespace LoopCalc.Converters
{
    /// <summary>
    /// Класс конвертера для логгта: макс. значения и результата сравнения
    /// </summary>
    public class BoolToVisConvCSRcLL : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Метод создания конвертера
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {
            // Only when both inputs are null does this return early. If just one is null, the type
            // check below fails and the result is also Collapsed.
            if (values[0] == null && values[1] == null)
            {
                return Visibility.Collapsed;
            }
            if (values[0] is string && values[0].ToString().Length > 0 
                && values[1] is bool[][])
            {
                // The parameter picks the row of the flag table, and values[0] picks the column
                // within that row.
                int indInArr = Int32.Parse((string)parameter);
                int curColumn = Int32.Parse((string)values[0]);
                bool v = false;
                // A column past the end of the row leaves the flag false, so the field collapses
                // instead of throwing. The row index from the parameter has no such bound.
                if (curColumn < ((bool[][])values[1])[indInArr].Length) 
                    v = ((bool[][])values[1])[indInArr][curColumn];
                return v ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }
        /// <summary>
        /// Метод обратного преобразования (используется при двухсторонней привязке)
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Класс конвертера для изменения видимости в нагрузке: элементы в строках
    /// </summary>
    public class BoolToVisConvClassAB : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Метод создания конвертера
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {
            if (values[0] == null && values[1] == null && values[2] == null)
            {
                return Visibility.Collapsed;
            }
            if (values[0] is string && values[0].ToString().Length > 0 &&
                values[1] is string && values[2] is bool[][])
            {
                // The parameter is the row of the flag table and is never range checked.
                int indInArr = Int32.Parse((string)parameter);
                int curChInd = Int32.Parse((string)values[0]);
                int curOptInd = Int32.Parse((string)values[1]);
                bool v;
                // Channel indices 0 and 1 read flags 3 and 4, and any higher channel reads flags 5
                // and 6. Within each pair, option 0 takes the first flag and any other option
                // takes the second. Each row must therefore hold at least 7 flags.
                if (curChInd < 2)
                {
                    if (curOptInd == 0) v = ((bool[][])values[2])[indInArr][3];
                    else v = ((bool[][])values[2])[indInArr][4];
                }
                else
                {
                    if (curOptInd == 0) v = ((bool[][])values[2])[indInArr][5];
                    else v = ((bool[][])values[2])[indInArr][6];
                }
                return v ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }
        /// <summary>
        /// Метод обратного преобразования (используется при двухсторонней привязке)
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Класс конвертера для использования значимости символа
    /// </summary>
    public class BoolToStringBoolConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Метод создания конвертера
        /// </summary>
        public object Convert(Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed true gives "True". Null, false or any non-bool value gives "False".
            if ((value is bool) && ((bool)value == true)) return bool.TrueString;
            else
                return bool.FalseString;
        }
        /// <summary>
        /// Метод обратного преобразования (используется при двухсторонней привязке)
        /// </summary>
        public object ConvertBack(Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack gets a bool back only if the target pushes a bool. A string such as
            // "True" is not a bool, so it yields false.
            return ((value is bool) && ((bool)value == true));
        }
    }
    /// <summary>
    /// Класс конвертера для отображения вредных сообщений
    /// </summary>
    public class MaxValueToVisibilityConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Метод создания конвертера
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {
            // Until the decimal symbols are known, String2Double is not called and the warning
            // stays hidden.
            if (ModelHardware.NumbersDecSymb == null) return Visibility.Hidden;
            if (!(values[0] is string && values[1] is string)) return Visibility.Hidden;
            double v = ModelHardware.String2Double((string)values[0]);
            double mx= ModelHardware.String2Double((string)values[1]);
            bool add = false;
            // The third value is optional and, when present, must be a bool. True forces the
            // warning visible whatever the comparison gives.
            if (values.Length > 2) add = (bool)values[2];
            // The warning shows only when the value is strictly above the limit, so a value equal
            // to the limit stays hidden.
            return v > mx || add ? Visibility.Visible : Visibility.Hidden;
        }
        /// <summary>
        /// Метод обратного преобразования (используется при двухсторонней привязке)
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Класс конвертера для отображения вредных сообщений
    /// </summary>
    public class MinValueToVisibilityConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Метод создания конвертера
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {
            if (ModelHardware.NumbersDecSymb == null) return Visibility.Hidden;
            // Unlike the max converter, this one needs a third bool value; without it the warning
            // stays hidden.
            if (!(values[0] is string && values[1] is string && values[2] is bool)) return Visibility.Hidden;
            double v = ModelHardware.String2Double((string)values[0]);
            double mn = ModelHardware.String2Double((string)values[1]);
            bool add = (bool)values[2];
            // The warning shows when the value is strictly below the limit or the extra flag is
            // true.
            return (v < mn || add) ? Visibility.Visible : Visibility.Hidden;
        }
        /// <summary>
        /// Метод обратного преобразования (используется при двухсторонней привязке)
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>Класс конвертера «Значение в видимость» с мультипараметром</summary>
    /// <remarks>Определяет видимость входного значения в соответствии со значением параметра:
    /// 1 - если входное значение <= 0;
    /// 2 - если входное значение > 0;
    /// остальные - если больше 2.5</remarks>
    public class ValueToVisibilityConverterMulti : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Метод преобразования 
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(ModelHardware.NumbersDecSymb == null) return Visibility.Hidden;
            if (!(values[0] is string && values[1] is string[] && values[2] is string[] && parameter is string))
                return Visibility.Hidden;
            int ind = Int32.Parse((string)values[0]);
            // Index 8 and above is shown at once, skipping both the enable flag and the value
            // rules below.
            if (ind >= 8) return Visibility.Visible;
            // A "0" enable flag for the loop hides the field, whatever its value.
            if (Int32.Parse(((string[])values[2])[ind]) == 0) return Visibility.Hidden;
            double v= ModelHardware.String2Double(((string[])values[1])[ind]);
            // The parameter is read as a number, so "1" and "1.0" select the same rule.
            double ft = ModelHardware.String2Double((string)parameter);
            if (ft == 1)
            {
                if (v <= 0) return Visibility.Visible;
                else return Visibility.Hidden;
            }
            if (ft == 2)
            {
                if (v <= 0) return Visibility.Hidden;
                else return Visibility.Visible;
            }
            // Any parameter other than 1 or 2 uses the 2.5 threshold. For example, 2.6 is visible
            // and 2.5 is hidden.
            if (v > 2.5) return Visibility.Visible;
            return Visibility.Hidden;
         }
        /// <summary>
        /// Метод обратного преобразования (используется при двухсторонней привязке)
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// Класс конвертера "Значение в видимость"
    /// </summary>
    /// <remarks>Определяет видимость входного значения в соответствии со значением параметра:
    /// 1 - если входное значение <= 0;
    /// 2 - если - true
    /// остальные - если больше 2.5</remarks>
    public class ValueToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Метод преобразования 
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This converter returns the strings "Visible" and "Hidden", not Visibility values.
            if (ModelHardware.NumbersDecSymb == null) return "Hidden"; 
            double pr = ModelHardware.String2Double((string)parameter);
            if (pr == 1)
            {
                if (ModelHardware.String2Double((string)value) <= 0) return "Visible";
                else return "Hidden";
            }
            if (pr == 2)
            {
                // With parameter 2, the bound value must be a bool rather than a numeric string.
                if (!(bool)value) return "Hidden";
                return "Visible";
            }
            // Any other parameter shows the element only above 2.5.
            if (ModelHardware.String2Double((string)value) > 2.5) return "Visible";
            return "Hidden";
        }
        /// <summary>
        /// Метод обратного преобразования (используется при двухсторонней привязке)
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Класс конвертера «Значение в цвет» с мультипараметром
    /// </summary>
    /// <remarks>Определяет цвет входного значения в соответствии со значением параметра:
    /// 1 - если входное значение <= 0, то красного цвета;
    /// остальные - если <= 0 или больше 2.5, то красного цвета</remarks>
    public class ValueToColorConverterMulti : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Метод преобразования 
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This converter has no decimal-symbol guard like its visibility counterpart. Bad
            // inputs give gray.
            if (!(values[0] is string && values[1] is string[] && values[2] is string[] && parameter is string))
                return System.Windows.Media.Brushes.Gray;
            int ind = Int32.Parse((string)values[0]);
            // Index 8 and above is gray here, while the matching visibility converter shows it.
            if (ind >= 8) return Brushes.Gray;
            if (Int32.Parse(((string[])values[2])[ind]) == 0) return Brushes.Gray;
            double ft = ModelHardware.String2Double(((string)parameter));
            double v = ModelHardware.String2Double(((string[])values[1])[ind]);
            if (ft == 1)
            {
                if (v <= 0) return Brushes.Red;
                return Brushes.DeepSkyBlue;
            }
            // For any parameter other than 1, red marks values outside (0, 2.5]. For example, 0,
            // -1 and 3 are red, while 1.2 is blue.
            if (v <= 0) return Brushes.Red;
            if (v > 2.5) return Brushes.Red;
            return Brushes.DeepSkyBlue;
        }
        /// <summary>
        /// Метод обратного преобразования (используется при двухсторонней привязке)
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Класс конвертера «Значение в цвет» с мультипараметром для значения при нагрузке
    /// </summary>
    /// <remarks>Параметр - индекс шлейфа; значение <= 0 или выше предела - красного цвета</remarks>
    public class ValueToColorConverterFullMulti : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Метод преобразования 
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The layout is: values[0] type, values[1] channel, values[2] and values[3] lengths
            // per channel, values[4] and values[5] AB values per channel, values[6] option,
            // values[7] enable flag. The parameter is the loop index.
            if (!(values[0] is string && values[1] is string && values[2] is string[] && values[3] is string[] && 
                values[4] is string[] && values[5] is string[] && values[6] is string[] && 
                values[7] is string[] && parameter is string))
                return System.Windows.Media.Brushes.Gray;
            int ind = Int32.Parse((string)parameter);
            if (ind >= 8) return Brushes.Gray;
            if (Int32.Parse(((string[])values[7])[ind]) == 0) return Brushes.Gray;
            // This rejects an empty type string before Int32.Parse.
            if (values[0]== null || ((string)values[0]).Length == 0) return Brushes.Gray;
            int tp = Int32.Parse((string)values[0]);
            int ch = Int32.Parse((string)values[1]);
            double v = 0;
            bool err = false;
            switch (tp)
            {
                // Type 2 is checked against 2.5, while every other type is checked against
                // MAX_LOOPLEN_VALUE.
                case 2://причина искр.обор. AB
                    v = ch == 0 ? ModelHardware.String2Double(((string[])values[4])[ind]) :
                        ModelHardware.String2Double(((string[])values[5])[ind]);
                    if (v > 2.5) err = true;
                    break;
                default://Светодиоды, розетки и iPART
                    double opt = ModelHardware.String2Double(((string[])values[6])[ind]);
                    // Type 0 with a non-positive option, and any type other than 0, 1 or 2, leaves
                    // v at 0, which is shown red below.
                    if ((tp == 0 && opt > 0) || tp==1)
                        v = ch == 0 ? ModelHardware.String2Double(((string[])values[2])[ind]) :
                            ModelHardware.String2Double(((string[])values[3])[ind]);
                    if (v > ModelHardware.MAX_LOOPLEN_VALUE) err = true;
                    break;
            }
            // A zero or negative value is red before the limit flag is even considered.
            if (v <= 0) return Brushes.Red;
            if (err) return Brushes.Red;
            return Brushes.DeepSkyBlue;
        }
        /// <summary>
        /// Метод обратного преобразования (используется при двухсторонней привязке)
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Класс конвертера для выбора кисти поля ввода
    /// </summary>
    public class ValueToBrushConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Метод преобразования 
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {
            if (values[0]== null)
            {
                return DependencyProperty.UnsetValue;
            }
            // With no limit given, infinity can never be exceeded, so only the positive check
            // applies.
            double mn = double.PositiveInfinity;
            if(values[1] != null) mn = ModelHardware.String2Double((string)values[1]);
            // The other separator is swapped for the system one before validation, so input typed
            // with either separator is accepted.
            string vl = values[0].ToString().Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR,
                MainWindow.OS_DECIMAL_SEPARATOR_STR);
            if (ModelHardware.IsValidDouble(vl)) {
                if (Double.Parse(vl) > mn) return clrMax;
                // A value in (0, limit] gets the normal brush.
                if (Double.Parse(vl) > 0) return clrNorm;
            }
            // Zero, negative or unparsable input returns UnsetValue so that the property falls
            // back to its style or default value.
            return DependencyProperty.UnsetValue;
        }
        /// <summary>
        /// The brushes are created once per converter instance and reused on every call.
        /// </summary>
        private readonly System.Windows.Media.SolidColorBrush clrMax =
            new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
        private readonly System.Windows.Media.SolidColorBrush clrNorm =
            new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255,228,249,222));
        /// <summary>
        /// Метод обратного преобразования (используется при двухсторонней привязке)
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Класс конвертера для изменения метки с указанием номера
    /// </summary>
    /// <remarks>Добавляем к строке требующейся строке description номер шлейфа +1</remarks>
    public class LabelWithNumberConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Метод создания конвертера
        /// </summary>
        /// <remarks>Input value - loop index</remarks>
        public object Convert(Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            string res = "";
            // The label number is the loop index plus 1, so index 0 shows as 1.
            string inp = (Int32.Parse((string)value)+1).ToString();
            string a = Application.Current.Resources["lbl_Consumption"].ToString(); //%d в нутрии
            string b = "";
            // Index 8 gives "9", which is the periphery. It gets its own resource text, and no
            // number is substituted.
            if (inp == "9")//this is Periphery
            {
                b = Application.Current.Resources["lbl_PeripheryConsum"].ToString();
                return b;
            }
            // Every "%d" is replaced by the number. A "%" followed by another character, or at the
            // very end, is kept as is. For example, "Loop %d (%)" with index 2 gives "Loop 3 (%)".
            for(int i=0; i < a.Length; i++)
            {
                if (a[i] != '%') res += a[i];
                else
                {
                    if (i < (a.Length - 1))
                    {
                        if (a[i + 1] != 'd') res += a[i];
                        else
                        {
                            res += inp;
                            // This skips the 'd' that was just consumed.
                            i++;
                        }
                    }
                    else res += a[i];
                }
            }
            return res;
        }
        /// <summary>
        /// Метод обратного преобразования (используется при двухсторонней привязке)
        /// </summary>
        public object ConvertBack(Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Класс конвертера для элементов интерфейса, зависящих от емкости шлейфа
    /// </summary>
    public class CapacityTooLowConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Метод преобразования 
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The parameter is required. Without it the element collapses.
            if (values[0] == null || values[1] == null || parameter == null)
            {
                return Visibility.Collapsed;
            }
            if (parameter is string && values[0] is string && values[1] is string)
            {
                // Double.Parse uses the current culture, not String2Double, so these sums must be
                // formatted in that culture.
                double iLSum = Double.Parse((string)values[0]);
                double iSSum = Double.Parse((string)values[1]);
                int pt = Int32.Parse((string)parameter);
                Visibility res = Visibility.Collapsed;
                // Parameter 1 tests the L sum, parameter 2 tests the S sum, and any other number
                // tests either sum.
                switch (pt)
                {
                    case 1:
                        if(iLSum > 0) res= Visibility.Visible;
                        break;
                    case 2:
                        if(iSSum > 0) res = Visibility.Visible;
                        break;
                    default:
                        if (iLSum > 0 || iSSum > 0) res=Visibility.Visible;
                        break;
                }
                return res;
            }
            return Visibility.Collapsed;
        }
        /// <summary>
        /// Метод обратного преобразования (используется при двухсторонней привязке)
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Класс конвертера для единственного параметра из одномерного массива в Строках с моделью данных
    /// </summary>
    public class GetFrom1DimArrStr : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Метод преобразования 
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // UnsetValue comes in while a binding has not resolved yet. Both it and null give an
            // empty string.
            if (values[0] == null || values[1] == null || 
                values[0] == DependencyProperty.UnsetValue ||
                    values[1] == DependencyProperty.UnsetValue) {
                return String.Empty;
            }
            if (values[0] is string && values[1] is string[])
            {
                int ind = Int32.Parse((string)values[0]);
                // An index of 8 or above gives an empty string, while a smaller index must fit the
                // array.
                if (ind < 8) return ((string[])values[1])[ind];
            }
            return String.Empty;
        }
        /// <summary>
        /// Метод обратного преобразования (используется при двухсторонней привязке)
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter,
        System.Globalization.CultureInfo culture)
        {
            // ConvertBack returns one null per target, so nothing is taken from the edited text.
            return new string[targetTypes.Length];
        }
    }
    /// <summary>
    /// Класс конвертера для объекта из одноименного массива в ComboBox
    /// </summary>
    public class GetFrom1DimArrStrCombo : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Метод преобразования 
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (values[0] == null)
            {
                return String.Empty;
            }
            // values[1] must be a string, while values[2] through values[6] are cast to arrays
            // without a type check.
            if ( parameter is string && values[0] is string && values[0].ToString().Length > 0 
                && values[1] is string)
            {
                int ind = Int32.Parse((string)parameter);
                int tp = Int32.Parse((string)values[0]);
                int ch = Int32.Parse((string)values[1]);
                // The loop index is checked only after the type and channel have been parsed.
                if (ind >= 8) return String.Empty;
                double v = 0;
                switch (tp)
                {
                    case 2://причина искр.обор. AB
                        v = ch == 0 ? ModelHardware.String2Double(((string[])values[4])[ind]) :
                            ModelHardware.String2Double(((string[])values[5])[ind]);
                        break;
                    default://Светодиоды, розетки и iPART
                        double opt = ModelHardware.String2Double(((string[])values[6])[ind]);
                        // This applies the same type, option and channel selection as
                        // ValueToColorConverterFullMulti, so the shown number matches its colour.
                        if ((tp == 0 && opt > 0) || tp == 1)
                            v = ch == 0 ? ModelHardware.String2Double(((string[])values[2])[ind]) :
                                ModelHardware.String2Double(((string[])values[3])[ind]);
                        break;
                }
                // The result is a boxed double, whereas the early exits return an empty string.
                return v;
            }
            return String.Empty;
        }
        /// <summary>
        /// Метод обратного преобразования (используется при двухсторонней привязке)
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter,
        System.Globalization.CultureInfo culture)
        {
            // As in GetFrom1DimArrStr, this returns one null per target.
            return new string[targetTypes.Length];
        }
    }
}
