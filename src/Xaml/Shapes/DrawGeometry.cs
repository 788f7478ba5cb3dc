/*
 * Draws any Geometry with a fill and an outline, and can shift it by an optional translation.
 */
using System.Windows.Media;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes
{
    internal class DrawGeometry : IDrawObject
    {
        public Brush Background { get; set; }

        public void Draw(DrawingContext drawingContext)
        {
            if (TranslateTransform != null)
            {
                // This push is matched by the Pop below, so the offset does not carry over to
                // shapes drawn later in the same context.
                drawingContext.PushTransform(TranslateTransform);
            }
            // A preset GeometryPen takes precedence; a pen is built from LineColor and
            // LineThickness only when GeometryPen is null.
            drawingContext.DrawGeometry(Background, GeometryPen ?? new Pen(LineColor, LineThickness), Geometry);
            if (TranslateTransform != null)
            {
                drawingContext.Pop();
            }
        }

        public Geometry Geometry { get; set; }
        public Pen GeometryPen { get; set; }
        public Brush LineColor { get; set; }
        public double LineThickness { get; set; }
        public TranslateTransform TranslateTransform { get; set; }
    }
}
