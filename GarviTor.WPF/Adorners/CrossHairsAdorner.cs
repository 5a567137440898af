using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GarviTor.WPF.Adorners
{
    /// <summary>
    /// Draws full-width and full-height lines through a point of the adorned element. The lines keep
    /// a one-pixel screen width whatever the element's zoom (scale) is.
    /// </summary>
    public class CrossHairsAdorner : Adorner
    {
        private readonly Point m_Centre;
        private readonly Pen m_Pen;

        public CrossHairsAdorner(UIElement adornedElement, Point centre, double scale) : base(adornedElement)
        {
            m_Centre = centre;
            m_Pen = new Pen(Brushes.Red, scale > 0 ? 1 / scale : 1);
            m_Pen.Freeze();
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var size = AdornedElement.RenderSize;
            drawingContext.DrawLine(m_Pen, new Point(0, m_Centre.Y), new Point(size.Width, m_Centre.Y));
            drawingContext.DrawLine(m_Pen, new Point(m_Centre.X, 0), new Point(m_Centre.X, size.Height));
        }
    }
}
