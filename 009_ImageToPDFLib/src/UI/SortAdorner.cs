/*
 * WPF adorner that carries a sort direction for the element it decorates. Two static triangle
 * geometries, one pointing down and one pointing up, each 10 units wide and 5 high, are parsed
 * once and shared by every instance.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ImageToPDFLib.UI
{
    public class SortAdorner : Adorner
    {
        private static readonly Geometry _AscGeometry =
            Geometry.Parse("M 0,0 L 10,0 L 5,5 Z");

        private static readonly Geometry _DescGeometry =
            Geometry.Parse("M 0,5 L 10,5 L 5,0 Z");

        public ListSortDirection Direction { get; private set; }

        public SortAdorner (UIElement element, ListSortDirection dir): base(element)
        {
            Direction = dir;
        }

        protected override void OnRender (DrawingContext drawingContext)
        {
            base.OnRender (drawingContext);
        }
    }
}
