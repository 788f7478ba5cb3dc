/*
 * Draws a rectangle the way its base class does, then checks whether the XAML element behind it
 * has a non-empty Name that matches one of the supplied action contexts. On a match, it writes the
 * rectangle's position and size into that context and records a matching hit area in the shared
 * XamlRenderAreas list. If the attribute, the name, the context list or the match is missing, the
 * call ends after the plain draw.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes
{
    internal class DrawActionRectangle : DrawRectangle
    {
        public override void Draw(DrawingContext drawingContext)
        {
            base.Draw(drawingContext);

            var nameAttribute = XamlContent.Attribute("Name");
            if (nameAttribute == null)
            {
                return;
            }
            var attributeName = nameAttribute.Value;
            if (string.IsNullOrEmpty(attributeName))
            {
                return;
            }
            if (XamlAreasContexts == null)
            {
                return;
            }

            var actionContext = XamlAreasContexts.FirstOrDefault(context => context.Name == attributeName);
            if (actionContext == null)
            {
                return;
            }
            actionContext.AreaStartX = CanvasLeft;
            actionContext.AreaStartY = CanvasTop;
            actionContext.AreaWidth = Width;
            actionContext.AreaHeight = Height;

            // The area is added through DrawObjectHelper, so a second rectangle with exactly the
            // same bounds is not added again.
            DrawObjectHelper.AddXamlRendererArea(new XamlRendererArea(actionContext, CanvasLeft, CanvasTop, Width,
                Height), XamlRenderAreas);
        }

        public XElement XamlContent { get; set; }
        public IList<XamlRendererArea> XamlRenderAreas { get; set; }
        public IEnumerable<IActionXamlRenderer> XamlAreasContexts { get; set; }
    }
}
