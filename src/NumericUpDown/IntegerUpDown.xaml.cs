using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NumericUpDown
{
    /// <summary>
    /// Integer input with up and down buttons. The owning view gives PART_NumericTextBox its Tag
    /// and TextBox handlers (through a style) and writes Value while the user types; the control
    /// raises ValueChanged and leaves the range check to the view, so Value is never clamped.
    /// </summary>
    public partial class IntegerUpDown : UserControl
    {
        public int initialValue = 0;        // value that stands for an emptied text box
        public string valueFormat = "0";    // format of the value shown in the text box

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(int), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(int), typeof(IntegerUpDown), new PropertyMetadata(int.MinValue));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(int), typeof(IntegerUpDown), new PropertyMetadata(int.MaxValue));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), typeof(IntegerUpDown));


        /// <summary> The parts exist once the constructor has run; the views resize them right after their own InitializeComponent. </summary>
        public IntegerUpDown()
        {
            InitializeComponent();
            DataObject.AddPastingHandler(PART_NumericTextBox, PART_NumericTextBox_Pasting);
        }


        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary> Set by the owning view after comparing Value with Minimum and Maximum. </summary>
        public bool ValueInBounds { get; set; } = true;

        /// <summary>
        /// Sets Value and shows it in the text box. The views use it to synchronise the control with
        /// a text or a stored capacity; typing goes through Value, which leaves the typed text alone.
        /// </summary>
        public double NudValue
        {
            get { return Value; }
            set
            {
                Value = Convert.ToInt32(value);
                PART_NumericTextBox.Text = Value.ToString(valueFormat);
            }
        }

        /// <summary>
        /// The very brush instance is put on the inner box, because the views compare its Background
        /// with their colours by reference.
        /// </summary>
        public Brush BackgroundColorNud
        {
            get { return PART_NumericTextBox.Background; }
            set { PART_NumericTextBox.Background = value; }
        }

        public event RoutedPropertyChangedEventHandler<int> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }


        /// <summary>
        /// A value that comes from outside (binding, buttons) is shown in the box; while the user types
        /// in the box, the text stays as typed. A TwoWay binding on Value has already written the
        /// source when this runs, so the handlers of ValueChanged read the new value from it.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntegerUpDown nud = (IntegerUpDown)d;
            if (!nud.PART_NumericTextBox.IsKeyboardFocusWithin)
            {
                nud.PART_NumericTextBox.Text = ((int)e.NewValue).ToString(nud.valueFormat);
            }
            nud.RaiseEvent(new RoutedPropertyChangedEventArgs<int>((int)e.OldValue, (int)e.NewValue, ValueChangedEvent));
        }

        /// <summary>
        /// The box takes digits and signs only, typed or pasted: the views read its text with
        /// Int32.Parse once it passes their number check, which a decimal separator also passes.
        /// </summary>
        private static bool IsIntegerText(string text)
        {
            return text.All(c => (c >= '0' && c <= '9') || c == '-' || c == '+');
        }

        private void PART_NumericTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsIntegerText(e.Text);
        }

        private void PART_NumericTextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!(e.DataObject.GetData(DataFormats.UnicodeText) is string text) || !IsIntegerText(text))
            {
                e.CancelCommand();
            }
        }

        private void ButtonUp_Click(object sender, RoutedEventArgs e)
        {
            NudValue = Value + 1;
        }

        private void ButtonDown_Click(object sender, RoutedEventArgs e)
        {
            NudValue = Value - 1;
        }
    }
}
