/*
 * A base visitor over a XAML element tree with two entry points. VisitForRender walks UI elements
 * through VisitUiElement, which dispatches on the local name to one virtual hook per supported
 * shape or panel; by default each hook visits the element's children the same way. VisitSimple
 * walks a generic tree instead: Resources children go to the resource dictionary methods and
 * everything else goes through VisitElement, which singles out only RenderTransform elements. Here
 * transformElement is passed along unchanged, and subclasses decide what it means. Subclasses
 * override the hooks to act on each node and call the base method to continue the walk.
 */
using System;
using System.Xml.Linq;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml
{
    public class XamlVisitor
    {
        /// <summary>
        /// This is the default for every shape and panel hook: the children are visited through
        /// VisitUiElement, so an override that does its own work and then calls base keeps the walk
        /// going.
        /// </summary>
        protected virtual void VisitBorder(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitUiElement(xElement, transformElement);
            }
        }

        protected virtual void VisitCanvas(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitUiElement(xElement, transformElement);
            }
        }

        protected virtual void VisitEllipse(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitUiElement(xElement, transformElement);
            }
        }

        /// <summary>
        /// The walk starts with the root itself, so the root must have one of the names
        /// VisitUiElement accepts, or the walk throws at once.
        /// </summary>
        public virtual void VisitForRender(XElement rootElement, XElement transformElement)
        {
            VisitUiElement(rootElement, transformElement);
        }
        protected virtual void VisitImage(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitUiElement(xElement, transformElement);
            }
        }

        protected virtual void VisitLabel(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitUiElement(xElement, transformElement);
            }
        }

        protected virtual void VisitLine(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitUiElement(xElement, transformElement);
            }
        }

        /// <summary>
        /// The generic walk used by VisitSimple has no name dispatch and no exception for unknown
        /// names; only children whose local name ends in .RenderTransform leave this path.
        /// </summary>
        protected virtual void VisitElement(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                if (xElement.Name.LocalName.EndsWith(".RenderTransform"))
                {
                    VisitRenderTransform(xElement, transformElement);
                }
                else
                {
                    VisitElement(xElement, transformElement);
                }
            }
        }

        protected virtual void VisitRectangle(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitUiElement(xElement, transformElement);
            }
        }

        /// <summary>
        /// Each child of a RenderTransform element, such as a RotateTransform or a TransformGroup,
        /// is handed to VisitRotateTransform whatever its actual type.
        /// </summary>
        protected virtual void VisitRenderTransform(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitRotateTransform(xElement, transformElement);
            }
        }

        /// <summary>
        /// Recurses through all descendants with this same method, so transforms nested inside a
        /// TransformGroup are reached too.
        /// </summary>
        protected virtual void VisitRotateTransform(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitRotateTransform(xElement, transformElement);
            }
        }

        /// <summary>
        /// MergedDictionaries and ResourceDictionary visits alternate, each treating its children
        /// as the other kind, which follows the ResourceDictionary, MergedDictionaries,
        /// ResourceDictionary nesting of XAML resources.
        /// </summary>
        protected virtual void VisitMergedDictionaryElement(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitResourceDictionaryElement(xElement, transformElement);
            }
        }

        protected virtual void VisitPath(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitUiElement(xElement, transformElement);
            }
        }

        protected virtual void VisitPolygon(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitUiElement(xElement, transformElement);
            }
        }

        protected virtual void VisitResourceDictionaryElement(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitMergedDictionaryElement(xElement, transformElement);
            }
        }

        /// <summary>
        /// Children of a Resources property element are treated as resource dictionaries.
        /// </summary>
        protected virtual void VisitResourcesElement(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitResourceDictionaryElement(xElement, transformElement);
            }
        }

        /// <summary>
        /// Visits the root's children but not the root itself; a child whose name ends in
        /// .Resources takes the resource path, and any other child goes to VisitElement.
        /// </summary>
        public virtual void VisitSimple(XElement rootElement, XElement transformElement)
        {
            foreach (var element in rootElement.Elements())
            {
                if (element.Name.LocalName.EndsWith(".Resources"))
                {
                    VisitResourcesElement(element, transformElement);
                }
                else
                {
                    VisitElement(element, transformElement);
                }
            }
        }

        protected virtual void VisitStackPanel(XElement element, XElement transformElement)
        {
            foreach (var xElement in element.Elements())
            {
                VisitUiElement(xElement, transformElement);
            }
        }

        /// <summary>
        /// This method is private, so the set of accepted names is fixed; subclasses change
        /// behaviour only through the hooks it calls.
        /// </summary>
        private void VisitUiElement(XElement element, XElement transformElement)
        {
            switch (element.Name.LocalName)
            {
                // Transform elements are accepted but not descended into, so their children are
                // never visited on this path.
                case "RotateTransform":
                case "Canvas.RenderTransform":
                case "TransformGroup":
                case "MatrixTransform":
                case "TranslateTransform":
                    break;
                case "Border":
                    VisitBorder(element, transformElement);
                    break;
                case "Canvas":
                    VisitCanvas(element, transformElement);
                    break;
                case "Ellipse":
                    VisitEllipse(element, transformElement);
                    break;
                case "Image":
                    VisitImage(element, transformElement);
                    break;
                case "Line":
                    VisitLine(element, transformElement);
                    break;
                case "Label":
                    VisitLabel(element, transformElement);
                    break;
                case "Path":
                    VisitPath(element, transformElement);
                    break;
                case "Polygon":
                    VisitPolygon(element, transformElement);
                    break;
                case "Rectangle":
                    VisitRectangle(element, transformElement);
                    break;
                case "StackPanel":
                    VisitStackPanel(element, transformElement);
                    break;
                // Only these two Resources property elements are recognised; any other name ending
                // in .Resources reaches the default case.
                case "Canvas.Resources":
                case "StackPanel.Resources":
                    VisitResourcesElement(element, transformElement);
                    break;
                // Any other name, including a property element such as Border.Child, stops the
                // whole render walk with NotImplementedException.
                default:
                    throw new NotImplementedException("no valid element name (\"" + element.Name.LocalName + "\")");
            }
        }
    }
}
