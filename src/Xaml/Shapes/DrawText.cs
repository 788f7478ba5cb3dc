/*
 * A drawable text item: it draws FormattedText at (CanvasLeft, CanvasTop) on a DrawingContext,
 * rotated by RotateTransform when one is set. XamlContent is held alongside but is not used for
 * drawing.
 */
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes
{
    internal class DrawText : IDrawObject
    {
        public double CanvasLeft { get; set; }
        public double CanvasTop { get; set; }

        public void Draw(DrawingContext drawingContext)
        {
            if (RotateTransform != null)
            {
                // The transform is pushed only when present and popped after drawing, so the
                // rotation does not carry over to later drawings on the same context.
                drawingContext.PushTransform(RotateTransform);
            }

            drawingContext.DrawText(FormattedText, new Point(CanvasLeft, CanvasTop));

            if (RotateTransform != null)
            {
                drawingContext.Pop();
            }
        }

        public FormattedText FormattedText { get; set; }
        public XElement XamlContent { get; set; }
        public RotateTransform RotateTransform { get; set; }
    }
}
