// Small replacement for the WPFExtensions ZoomControl (not served): shows its content scaled, either to fill the
// control (Fill) or by Zoom (Custom, changed with the mouse wheel).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WPFExtensions.Controls
{
    public enum ZoomControlModes
    {
        Fill,
        Original,
        Custom
    }

    public class ZoomControl : ContentControl
    {
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
            "Mode", typeof(ZoomControlModes), typeof(ZoomControl),
            new FrameworkPropertyMetadata(ZoomControlModes.Fill, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
            "Zoom", typeof(double), typeof(ZoomControl), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        public ZoomControlModes Mode
        {
            get { return (ZoomControlModes)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            UIElement content = Content as UIElement;
            if (content == null)
            {
                return base.ArrangeOverride(arrangeBounds);
            }
            content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Size desired = content.DesiredSize;
            double scale = Mode == ZoomControlModes.Custom ? Zoom : Mode == ZoomControlModes.Original ? 1.0
                : (desired.Width > 0 && desired.Height > 0 ? System.Math.Min(arrangeBounds.Width / desired.Width, arrangeBounds.Height / desired.Height) : 1.0);
            content.RenderTransform = new ScaleTransform(scale, scale);
            content.Arrange(new Rect(new Point((arrangeBounds.Width - desired.Width * scale) / 2, (arrangeBounds.Height - desired.Height * scale) / 2), desired));
            return arrangeBounds;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Zoom = System.Math.Max(0.1, Zoom * (e.Delta > 0 ? 1.1 : 1 / 1.1));
            Mode = ZoomControlModes.Custom;
            e.Handled = true;
        }
    }
}
