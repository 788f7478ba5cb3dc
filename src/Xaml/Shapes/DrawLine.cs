/*
 * Draws a straight segment from (X1, Y1) to (X2, Y2).
 */
using System.Windows;
using System.Windows.Media;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes
{
    internal class DrawLine : IDrawObject
    {
        public void Draw(DrawingContext drawingContext)
        {
            // A new Pen is created on each call, so the stroke always reflects the current
            // LineColor and LineThickness.
            drawingContext.DrawLine(new Pen(LineColor, LineThickness), new Point(X1, Y1), new Point(X2, Y2));
        }

        public Brush LineColor { get; set; }
        public double LineThickness { get; set; }
        public double Width { get; set; }
        public double X1 { get; set; }
        public double X2 { get; set; }
        public double Y1 { get; set; }
        public double Y2 { get; set; }
    }
}
