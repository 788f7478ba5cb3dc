using System.Collections.Generic;
using Cyravex.Windows.Controls.ContextMenu;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml
{
    /// <summary>
    /// Die Basis-Schnittstelle für alle Aktions-Renderer.
    /// </summary>
    public interface IActionXamlRenderer
    {
        /// <summary>
        /// Die Höhe des Zeichenbereichs.
        /// </summary>
        double AreaHeight { get; set; }

        /// <summary>
        /// Die Breite des Zeichenbereichs.
        /// </summary>
        double AreaWidth { get; set; }

        /// <summary>
        /// Die X-Koordinate des Anfangspunkts des Zeichenbereichs.
        /// </summary>
        double AreaStartX { get; set; }

        /// <summary>
        /// Die Y-Koordinate des Anfangspunkts des Zeichenbereichs.
        /// </summary>
        double AreaStartY { get; set; }

        /// <summary>
        /// Die Einträge des Kontext-Menüs.
        /// </summary>
        IList<ContextMenuItem> ContextMenuItems { get; }

        /// <summary>
        /// Der Name des Renderers.
        /// </summary>
        string Name { get; }
    }
}
