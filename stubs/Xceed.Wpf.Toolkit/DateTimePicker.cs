// Small replacement for the Extended WPF Toolkit's DateTimePicker (not served): a text box that shows Value as a
// date and time in the picker's culture and reads back what the user types, as it is typed.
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
        private bool m_Updating;

        public DateTimePicker()
        {
            TextChanged += (sender, e) => ReadTypedValue();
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
            if (m_Updating)
            {
                return;
            }
            m_Updating = true;
            Text = Value.HasValue ? Value.Value.ToString("G", m_CultureInfo) : string.Empty;
            m_Updating = false;
        }

        /// <summary>Value follows typed text that parses, leaving the text as typed.</summary>
        private void ReadTypedValue()
        {
            DateTime typed;
            if (!m_Updating && DateTime.TryParse(Text, m_CultureInfo, DateTimeStyles.None, out typed))
            {
                m_Updating = true;
                Value = typed;
                m_Updating = false;
            }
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
