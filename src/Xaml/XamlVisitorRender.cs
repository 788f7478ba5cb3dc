/*
 * Renders a XAML tree into a DrawingContext along the VisitForRender path. Each shape or panel
 * hook asks the XamlRenderer to draw that element, passing the element, its XML parent and the
 * customize properties, and then lets the base class visit the children. Because drawing comes
 * before the recursion, a container is painted first and its children on top of it. StackPanel is
 * the only element type whose renderer call also receives the action area contexts.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Linq;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml
{
    public class XamlVisitorRender : XamlVisitor
    {
        private readonly XamlRenderer _xamlRenderer;
        /// <summary>
        /// Every draw call in a walk goes to this one context, so each instance is tied to the
        /// drawing pass it was created for.
        /// </summary>
        private readonly DrawingContext _drawingContext;
        private readonly IEnumerable<XamlRendererCustomizeProperty> _xamlContentCustomizeProperties;
        private readonly IEnumerable<IActionXamlRenderer> _xamlAreasContexts;

        public XamlVisitorRender(XamlRenderer xamlRenderer, DrawingContext drawingContext,
            IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties,
            IEnumerable<IActionXamlRenderer> xamlAreasContexts)
        {
            _xamlRenderer = xamlRenderer;
            _drawingContext = drawingContext;
            _xamlContentCustomizeProperties = xamlContentCustomizeProperties;
            _xamlAreasContexts = xamlAreasContexts;
        }

        protected override void VisitBorder(XElement element, XElement transformElement)
        {
            // For the root element, element.Parent is null, so the renderer gets null as the
            // parent when the root itself is a Border.
            _xamlRenderer.CreateBorder(_drawingContext, element, element.Parent, _xamlContentCustomizeProperties);
            // Calling base after drawing paints the children over their container.
            base.VisitBorder(element, transformElement);
        }

        protected override void VisitCanvas(XElement element, XElement transformElement)
        {
            _xamlRenderer.CreateCanvas(_drawingContext, element, element.Parent, _xamlContentCustomizeProperties);
            base.VisitCanvas(element, transformElement);
        }

        protected override void VisitEllipse(XElement element, XElement transformElement)
        {
            _xamlRenderer.CreateEllipse(_drawingContext, element, element.Parent, _xamlContentCustomizeProperties);
            base.VisitEllipse(element, transformElement);
        }

        protected override void VisitImage(XElement element, XElement transformElement)
        {
            _xamlRenderer.CreateImage(_drawingContext, element, element.Parent, _xamlContentCustomizeProperties);
            base.VisitImage(element, transformElement);
        }

        protected override void VisitLabel(XElement element, XElement transformElement)
        {
            _xamlRenderer.CreateLabel(_drawingContext, element, element.Parent, _xamlContentCustomizeProperties);
            base.VisitLabel(element, transformElement);
        }

        protected override void VisitLine(XElement element, XElement transformElement)
        {
            // The same pattern as the other hooks applies here: draw through the renderer first,
            // then visit the children.
            _xamlRenderer.CreateLine(_drawingContext, element, element.Parent, _xamlContentCustomizeProperties);
            base.VisitLine(element, transformElement);
        }

        protected override void VisitPath(XElement element, XElement transformElement)
        {
            _xamlRenderer.CreatePath(_drawingContext, element, element.Parent, _xamlContentCustomizeProperties);
            base.VisitPath(element, transformElement);
        }

        protected override void VisitPolygon(XElement element, XElement transformElement)
        {
            _xamlRenderer.CreatePolygon(_drawingContext, element, element.Parent, _xamlContentCustomizeProperties);
            base.VisitPolygon(element, transformElement);
        }

        protected override void VisitRectangle(XElement element, XElement transformElement)
        {
            _xamlRenderer.CreateRectangle(_drawingContext, element, element.Parent, _xamlContentCustomizeProperties);
            base.VisitRectangle(element, transformElement);
        }

        protected override void VisitStackPanel(XElement element, XElement transformElement)
        {
            // The area contexts are passed only here; all the other element types render without
            // them.
            _xamlRenderer.CreateStackPanel(_drawingContext, element, element.Parent, _xamlContentCustomizeProperties,
                _xamlAreasContexts);
            base.VisitStackPanel(element, transformElement);
        }
    }
}
