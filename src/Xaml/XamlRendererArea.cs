/*
 * Records a rectangular region, given by its top-left corner and size, together with the action
 * renderer it belongs to; DrawActionRectangle creates these and DrawObjectHelper drops duplicates
 * by bounds.
 */
using Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml
{
    public class XamlRendererArea
    {
        public XamlRendererArea(IActionXamlRenderer actionXamlRenderer, double startX, double startY,
            double width, double height)
        {
            ActionXamlRenderer = actionXamlRenderer;
            StartX = startX;
            StartY = startY;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// This renderer is not part of the bounds comparison in DrawObjectHelper.
        /// </summary>
        public IActionXamlRenderer ActionXamlRenderer { get; set; }

        public double StartX { get; set; }
        public double StartY { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
    }
}
