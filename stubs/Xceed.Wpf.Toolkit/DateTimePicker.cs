// Small replacement for the Extended WPF Toolkit's DateTimePicker (not served): a text box that shows Value as a
// date and time in the picker's culture and reads back what the user types.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class DateTimePicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DateTimePicker)d).ShowValue()));

        private CultureInfo m_CultureInfo = CultureInfo.CurrentCulture;

        public DateTimePicker()
        {
            LostFocus += (sender, e) => ReadValue();
        }

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public CultureInfo CultureInfo
        {
            get { return m_CultureInfo; }
            set
            {
                m_CultureInfo = value;
                ShowValue();
            }
        }

        private void ShowValue()
        {
            Text = Value.HasValue ? Value.Value.ToString("G", m_CultureInfo) : string.Empty;
        }

        private void ReadValue()
        {
            DateTime typed;
            if (DateTime.TryParse(Text, m_CultureInfo, DateTimeStyles.None, out typed))
            {
                Value = typed;
            }
            else
            {
                ShowValue();
            }
        }
    }
}
