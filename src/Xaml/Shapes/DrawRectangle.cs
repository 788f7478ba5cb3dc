/*
 * Draws an axis-aligned rectangle at CanvasLeft/CanvasTop with Width and Height, filled with
 * Background and outlined by a pen built from LineColor and LineThickness.
 */
using System.Windows;
using System.Windows.Media;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes
{
    internal class DrawRectangle : IDrawObject
    {
        public Brush Background { get; set; }
        public double CanvasLeft { get; set; }
        public double CanvasTop { get; set; }

        /// <summary>
        /// Virtual so that DrawActionRectangle can draw the rectangle first and then register its
        /// hit area.
        /// </summary>
        public virtual void Draw(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, new Pen(LineColor, LineThickness),
                new Rect(CanvasLeft, CanvasTop, Width, Height));
        }

        public double Height { get; set; }

        public Brush LineColor { get; set; }

        public double LineThickness { get; set; }

        public double Width { get; set; }
    }
}
