using System.Windows.Media;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes
{
    /// <summary>
    /// Die Schnittstelle für alle zeichenbaren Klassen.
    /// </summary>
    public interface IDrawObject
    {
        /// <summary>
        /// Zeichnet das Objekt auf den gegebenen Zeichenbereich.
        /// </summary>
        /// <param name="drawingContext">Der Zeichenbereich, auf den das Objekt zu zeichnen ist.</param>
        void Draw(DrawingContext drawingContext);
    }
}
