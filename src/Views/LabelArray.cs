/*
 * Shows a number and its unit as two separately styled runs inside a template built in code.
 * Content changes and look-property changes both end in ShowValue. ShowValue splits StringFormat
 * once at the first space, formats Content if it parses as a double, and rebuilds the TextBlock's
 * inlines. Until OnApplyTemplate has found the TextBlock, ShowValue does nothing; that call then
 * shows whatever was set before.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace LoopCalc.Views
{
    /// <summary>
    /// Label that shows its Content as a number with a unit. StringFormat holds the number format and,
    /// after the first space, the unit (e.g. "0.## mA"); the number is drawn with TextFontSize and
    /// TextFontColor, the unit with UnitFontSize and UnitFontColor. Content that is not a number is
    /// shown as it is.
    /// </summary>
    public class LabelArray : Label
    {
        /// <summary>
        /// Every look property except ContentAlignment calls OnLookChanged. ContentAlignment
        /// reaches the text through a template binding instead, so the text needs no rebuild when
        /// it changes.
        /// </summary>
        public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register(
            nameof(StringFormat), typeof(string), typeof(LabelArray), new PropertyMetadata("", OnLookChanged));

        public static readonly DependencyProperty ContentAlignmentProperty = DependencyProperty.Register(
            nameof(ContentAlignment), typeof(HorizontalAlignment), typeof(LabelArray), new PropertyMetadata(HorizontalAlignment.Left));

        public static readonly DependencyProperty TextFontSizeProperty = DependencyProperty.Register(
            nameof(TextFontSize), typeof(double), typeof(LabelArray), new PropertyMetadata(12.0, OnLookChanged));

        public static readonly DependencyProperty TextFontColorProperty = DependencyProperty.Register(
            nameof(TextFontColor), typeof(Brush), typeof(LabelArray), new PropertyMetadata(Brushes.Black, OnLookChanged));

        public static readonly DependencyProperty UnitFontSizeProperty = DependencyProperty.Register(
            nameof(UnitFontSize), typeof(double), typeof(LabelArray), new PropertyMetadata(12.0, OnLookChanged));

        public static readonly DependencyProperty UnitFontColorProperty = DependencyProperty.Register(
            nameof(UnitFontColor), typeof(Brush), typeof(LabelArray), new PropertyMetadata(Brushes.Black, OnLookChanged));

        TextBlock textBlock;    // the text of the template, filled with the value and the unit


        /// <summary> The template is a TextBlock in a Border, aligned by ContentAlignment and VerticalContentAlignment. </summary>
        public LabelArray()
        {
            // OnApplyTemplate looks up this name with GetTemplateChild. Renaming one without the
            // other leaves textBlock null, and nothing is ever shown.
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock), "PART_Text");
            text.SetValue(HorizontalAlignmentProperty, new TemplateBindingExtension(ContentAlignmentProperty));
            text.SetValue(VerticalAlignmentProperty, new TemplateBindingExtension(VerticalContentAlignmentProperty));
            // Background and Padding are bound on the Border, so the background fills around the
            // text and the padding sits between the border and the text.
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            border.AppendChild(text);
            Template = new ControlTemplate(typeof(LabelArray)) { VisualTree = border };
        }


        public string StringFormat
        {
            get { return (string)GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }

        public HorizontalAlignment ContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(ContentAlignmentProperty); }
            set { SetValue(ContentAlignmentProperty, value); }
        }

        public double TextFontSize
        {
            get { return (double)GetValue(TextFontSizeProperty); }
            set { SetValue(TextFontSizeProperty, value); }
        }

        public Brush TextFontColor
        {
            get { return (Brush)GetValue(TextFontColorProperty); }
            set { SetValue(TextFontColorProperty, value); }
        }

        public double UnitFontSize
        {
            get { return (double)GetValue(UnitFontSizeProperty); }
            set { SetValue(UnitFontSizeProperty, value); }
        }

        public Brush UnitFontColor
        {
            get { return (Brush)GetValue(UnitFontColorProperty); }
            set { SetValue(UnitFontColorProperty, value); }
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            textBlock = GetTemplateChild("PART_Text") as TextBlock;
            ShowValue();
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            ShowValue();
        }

        private static void OnLookChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LabelArray)d).ShowValue();
        }

        /// <summary> Writes the formatted number and the unit into the template's TextBlock. </summary>
        private void ShowValue()
        {
            if (textBlock == null)
            {
                return;
            }

            // With a count of 2, only the first space splits: "0.## mA" gives "0.##" and "mA", and
            // a unit that contains spaces stays whole. A null or empty format gives one empty
            // element, and ToString("") falls back to the general number format.
            string[] format = (StringFormat ?? "").Split(new char[] { ' ' }, 2);   // [0] number format, [1] unit
            string sValue = Content == null ? "" : Content.ToString();
            // TryParse uses the current culture. With "0.00 mA", Content "1.5" becomes "1.50"
            // followed by the run " mA". Text that does not parse keeps its own string, and the
            // unit run is still appended when the format has one.
            if (Double.TryParse(sValue, out double value))
            {
                sValue = value.ToString(format[0]);
            }

            // Clearing first keeps each call from adding runs on top of those from earlier values.
            textBlock.Inlines.Clear();
            textBlock.Inlines.Add(new Run(sValue) { FontSize = TextFontSize, Foreground = TextFontColor });
            if (format.Length > 1)
            {
                textBlock.Inlines.Add(new Run(" " + format[1]) { FontSize = UnitFontSize, Foreground = UnitFontColor });
            }
        }
    }
}
