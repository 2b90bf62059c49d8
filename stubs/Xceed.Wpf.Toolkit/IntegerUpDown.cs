// Small replacement for the (older) Extended WPF Toolkit's IntegerUpDown (not served): a text box for a whole
// number between Minimum and Maximum; the up and down keys change it by Increment.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Windows.Controls
{
    public class IntegerUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(int?), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((IntegerUpDown)d).ShowValue(), (d, v) => ((IntegerUpDown)d).Clamp((int?)v)));

        public IntegerUpDown()
        {
            Minimum = int.MinValue;
            Maximum = int.MaxValue;
            Increment = 1;
            LostFocus += (sender, e) => ReadValue();
        }

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Minimum, Maximum and Increment are plain properties in this stub, unlike the toolkit,
        /// where they are dependency properties that bindings and styles can set.
        /// </summary>
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public int Increment { get; set; }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                ReadValue();
                Value = (Value ?? 0) + (e.Key == Key.Up ? Increment : -Increment);
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                ReadValue();
            }
        }

        private object Clamp(int? value)
        {
            return value.HasValue ? (object)System.Math.Min(Maximum, System.Math.Max(Minimum, value.Value)) : null;
        }

        private void ShowValue()
        {
            Text = Value.HasValue ? Value.Value.ToString() : string.Empty;
        }

        private void ReadValue()
        {
            int typed;
            if (int.TryParse(Text, out typed))
            {
                Value = typed;
            }
            ShowValue();
        }
    }
}
