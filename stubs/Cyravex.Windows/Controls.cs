// Stand-in for the maker's WPF controls that the control library uses.
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Cyravex.Windows.Controls.Button
{
    /// <summary>A blank placeholder, the size of an icon at least, where the maker's button shows one.</summary>
    public class IconButton : System.Windows.Controls.Button
    {
        static IconButton()
        {
            MinWidthProperty.OverrideMetadata(typeof(IconButton), new FrameworkPropertyMetadata(16.0));
            MinHeightProperty.OverrideMetadata(typeof(IconButton), new FrameworkPropertyMetadata(16.0));
        }
    }
}

namespace Cyravex.Windows.Controls.Icons
{
    /// <summary>A blank placeholder where the maker's control draws an SVG icon; it takes clicks over its whole size.</summary>
    public class SvgIcon : FrameworkElement
    {
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
        }
    }
}

namespace Cyravex.Windows.Controls.ContextMenu
{
    public class ContextMenuItem
    {
        public string Header { get; set; }

        public ICommand Command { get; set; }
    }
}

namespace Cyravex.Windows.DragAndDrop
{
    /// <summary>A plain stand-in: the control library only constructs it.</summary>
    public class DragAndDropService
    {
    }
}
