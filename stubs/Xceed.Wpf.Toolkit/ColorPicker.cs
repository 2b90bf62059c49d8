// Small replacement for the Extended WPF Toolkit's ColorPicker (not served): a drop-down of the named colours with a
// swatch each; picking one sets SelectedColor and raises SelectedColorChanged. Same XAML namespace as the toolkit.
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        public ColorPicker()
        {
            foreach (PropertyInfo named in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Color color = (Color)named.GetValue(null, null);
                StackPanel item = new StackPanel { Orientation = Orientation.Horizontal, Tag = color, ToolTip = named.Name };
                item.Children.Add(new Rectangle { Width = 16, Height = 12, Fill = new SolidColorBrush(color), Stroke = Brushes.Gray });
                Items.Add(item);
            }
            SelectColorItem(SelectedColor);
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            FrameworkElement item = SelectedItem as FrameworkElement;
            if (item != null)
            {
                SelectedColor = (Color)item.Tag;
            }
        }

        private void SelectColorItem(Color color)
        {
            // A colour that is not one of the named Colors leaves no item selected; the toolkit's
            // picker also offers a colour canvas for arbitrary values.
            SelectedItem = Items.OfType<FrameworkElement>().FirstOrDefault(i => (Color)i.Tag == color);
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker picker = (ColorPicker)d;
            picker.SelectColorItem((Color)e.NewValue);
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, SelectedColorChangedEvent));
        }
    }
}
