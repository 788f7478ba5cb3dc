/*
 * Builds a filtered copy of a XAML tree along the VisitSimple path. Each element that passes
 * IsVisible is copied without its children and attached under its filtered parent, and the copy of
 * the root becomes TransformedElement. An element that fails the test is dropped together with its
 * whole subtree. Resource dictionaries that have a Source attribute are handed to the renderer
 * during the walk, and transform content is copied in without the visibility test.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml
{
    public class XamlVisitorFilter : XamlVisitor
    {
        private readonly XamlRenderer _xamlRenderer;
        private readonly IEnumerable<XamlRendererCustomizeProperty> _xamlContentCustomizeProperties;
        private XElement _xamlContent;

        public XamlVisitorFilter(XamlRenderer xamlRenderer,
            IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            _xamlRenderer = xamlRenderer;
            _xamlContentCustomizeProperties = xamlContentCustomizeProperties;
        }

        private XElement CopyElementWithoutChildren(XElement element)
        {
            // The copy constructor also duplicates attributes, so removing the nodes leaves the
            // element with its attributes only; children come back only if they pass the filter.
            var copyElement = new XElement(element);
            copyElement.RemoveNodes();
            return copyElement;
        }

        private bool IsVisible(XElement element)
        {
            // ShowAll skips every other test.
            if (ShowAll)
            {
                return true;
            }
            var tagAttr = element.Attribute(XName.Get("Tag"));
            // When a Tag is present, only the value AlwaysVisible counts, and the customize
            // properties are not checked at all.
            if (tagAttr != null)
            {
                if (tagAttr.Value == "AlwaysVisible")
                {
                    return true;
                }
            }
            else if (_xamlContentCustomizeProperties != null)
            {
                // Without a Tag, an element is visible when its Name equals the PropertyName of
                // any customize property; for example, Name="Rect1" passes if one property has the
                // PropertyName Rect1.
                foreach (var xamlRendererCustomizeProperty in _xamlContentCustomizeProperties)
                {
                    var nameattr = element.Attribute("Name");
                    if (nameattr != null && xamlRendererCustomizeProperty.PropertyName == nameattr.Value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool ShowAll { get; set; }
        /// <summary>
        /// Null until VisitSimple has run.
        /// </summary>
        public XElement TransformedElement { get { return _xamlContent; } }

        protected override void VisitElement(XElement element, XElement transformElement)
        {
            if (!IsVisible(element))
            {
                return;
            }
            // The copy is attached before the recursion and passed down as the new parent, so the
            // visible children land inside it.
            var copyElement = CopyElementWithoutChildren(element);
            transformElement.Add(copyElement);
            base.VisitElement(element, copyElement);
        }

        protected override void VisitResourceDictionaryElement(XElement element, XElement transformElement)
        {
            var sourceAttribute = element.Attribute("Source");
            if (sourceAttribute != null)
            {
                // This runs before the base walk, so the renderer handles the dictionary before
                // its merged children are visited.
                _xamlRenderer.FilterCanvasResource(element);
            }
            base.VisitResourceDictionaryElement(element, transformElement);
        }

        public override void VisitSimple(XElement rootElement, XElement transformElement)
        {
            // Replaces any earlier result and ignores the supplied transformElement in favour of a
            // fresh copy of the root.
            _xamlContent = CopyElementWithoutChildren(rootElement);
            base.VisitSimple(rootElement, _xamlContent);
        }

        protected override void VisitRotateTransform(XElement element, XElement transformElement)
        {
            // Transforms are copied without an IsVisible check, and transformElement is not
            // replaced by the copy, so nested transforms all end up side by side under the same
            // parent.
            transformElement.Add(CopyElementWithoutChildren(element));
            base.VisitRotateTransform(element, transformElement);
        }
    }
}
