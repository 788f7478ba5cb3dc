/*
 * Paints an image into the rectangle at CanvasLeft/CanvasTop with the given Width and Height, and
 * fits it according to Stretch.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes
{
    internal class DrawImage : IDrawObject
    {
        public double CanvasLeft { get; set; }
        public double CanvasTop { get; set; }

        public void Draw(DrawingContext drawingContext)
        {
            // Each Draw call creates a new BitmapImage from ImageUri and a new brush around it.
            var image = new ImageBrush
            {
                ImageSource = new BitmapImage(ImageUri),
                Stretch = Stretch
            };
            // The null pen means no outline is drawn; only the image fill is painted.
            drawingContext.DrawRectangle(image, null, new Rect(CanvasLeft, CanvasTop, Width, Height));
        }

        public double Height { get; set; }

        public Uri ImageUri { get; set; }

        public Stretch Stretch { get; set; }

        public double Width { get; set; }
    }
}
