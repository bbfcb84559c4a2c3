// Stand-in for the CustomControlLibrary assembly's NumericUpDown, which is not available here.
// It keeps only what UCFridge_MotorStartEx uses: a text box that shows and edits a decimal
// Value, binds two-way by default and raises ValueChanged with the old and new value.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace CustomControlLibrary
{
    public class NumericUpDown : TextBox
    {
        #region Value
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(decimal), typeof(NumericUpDown),
                new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<decimal>), typeof(NumericUpDown));

        public event RoutedPropertyChangedEventHandler<decimal> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown nud = (NumericUpDown)d;
            nud.Text = ((decimal)e.NewValue).ToString(CultureInfo.CurrentCulture);
            nud.RaiseEvent(new RoutedPropertyChangedEventArgs<decimal>((decimal)e.OldValue, (decimal)e.NewValue, ValueChangedEvent));
        }
        #endregion

        public NumericUpDown()
        {
            Text = Value.ToString(CultureInfo.CurrentCulture);
        }

        #region Text editing
        // Text that parses as a number becomes the new Value; other text is left until it does.
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            decimal value;
            if (decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value) && value != Value)
            {
                Value = value;
            }
        }
        #endregion
    }
}
