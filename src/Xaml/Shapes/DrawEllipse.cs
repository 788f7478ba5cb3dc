/*
 * Holds the fill, outline, centre and two radii of one ellipse and draws it; every Draw call
 * builds a new Pen from LineColor and LineThickness, so changes to them show on the next draw.
 */
using System.Windows;
using System.Windows.Media;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes
{
    internal class DrawEllipse : IDrawObject
    {
        public Brush Background { get; set; }
        public Point CenterPoint { get; set; }

        public void Draw(DrawingContext drawingContext)
        {
            drawingContext.DrawEllipse(Background, new Pen(LineColor, LineThickness), CenterPoint, RadiusWidth,
                RadiusHeight);
        }

        public Brush LineColor { get; set; }
        public double LineThickness { get; set; }
        public double RadiusHeight { get; set; }
        public double RadiusWidth { get; set; }
    }
}
