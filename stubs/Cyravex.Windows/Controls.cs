// Stand-in for the maker's WPF controls that the control library uses.
using System.Windows;
using System.Windows.Input;

namespace Cyravex.Windows.Controls.Button
{
    public class IconButton : System.Windows.Controls.Button
    {
    }
}

namespace Cyravex.Windows.Controls.Icons
{
    /// <summary>A blank placeholder where the maker's control draws an SVG icon.</summary>
    public class SvgIcon : FrameworkElement
    {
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
