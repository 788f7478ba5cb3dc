/*
 * Checks XamlVisitor's render pass with a subclass that overrides each element method, records the
 * element as LocalName:Name and then calls the base method. One test expects every element of a
 * drawing to be visited once, in document order, including children of StackPanel and Canvas, with
 * transforms not visited as elements. The other expects an element type that has no visit method
 * to throw.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Cyravex.Base.Windows.SelectionTool.Controls.Xaml;
using Xunit;

namespace Cyravex.Base.Windows.SelectionTool.Tests
{
    public class XamlVisitorTests
    {
        private class RecordingVisitor : XamlVisitor
        {
            public List<string> Visited { get; } = new List<string>();

            /// <summary>
            /// The explicit string conversion of a missing attribute gives null, so an unnamed
            /// Canvas is recorded as "Canvas:" with nothing after the colon.
            /// </summary>
            private void Record(XElement element) => Visited.Add(element.Name.LocalName + ":" + (string)element.Attribute("Name"));

            /// <summary>
            /// Each override calls the base method, so whatever the base does for that element,
            /// including any visit of its children, still happens.
            /// </summary>
            protected override void VisitBorder(XElement element, XElement transformElement) { Record(element); base.VisitBorder(element, transformElement); }
            protected override void VisitCanvas(XElement element, XElement transformElement) { Record(element); base.VisitCanvas(element, transformElement); }
            protected override void VisitEllipse(XElement element, XElement transformElement) { Record(element); base.VisitEllipse(element, transformElement); }
            protected override void VisitImage(XElement element, XElement transformElement) { Record(element); base.VisitImage(element, transformElement); }
            protected override void VisitLabel(XElement element, XElement transformElement) { Record(element); base.VisitLabel(element, transformElement); }
            protected override void VisitLine(XElement element, XElement transformElement) { Record(element); base.VisitLine(element, transformElement); }
            protected override void VisitPath(XElement element, XElement transformElement) { Record(element); base.VisitPath(element, transformElement); }
            protected override void VisitPolygon(XElement element, XElement transformElement) { Record(element); base.VisitPolygon(element, transformElement); }
            protected override void VisitRectangle(XElement element, XElement transformElement) { Record(element); base.VisitRectangle(element, transformElement); }
            protected override void VisitStackPanel(XElement element, XElement transformElement) { Record(element); base.VisitStackPanel(element, transformElement); }
        }

        [Fact]
        public void RenderPassVisitsEveryElementOnceByItsName()
        {
            var drawing = XElement.Parse(
                "<Canvas Name='root'>" +
                "<Border Name='b'/><Ellipse Name='e'/><Image Name='i'/><Label Name='l'><RotateTransform Angle='90'/></Label>" +
                "<Line Name='li'/><Path Name='p'/><Polygon Name='po'/>" +
                "<StackPanel Name='s'><Rectangle Name='r'/></StackPanel>" +
                "<Canvas Name='inner'><Canvas.RenderTransform><RotateTransform/></Canvas.RenderTransform></Canvas>" +
                "</Canvas>");
            var visitor = new RecordingVisitor();

            visitor.VisitForRender(drawing, new XElement("dummy"));

            // Depth first in document order: s comes before its Rectangle r, and both come before
            // inner; the Label's RotateTransform and inner's Canvas.RenderTransform have no entry.
            Assert.Equal(new[] { "Canvas:root", "Border:b", "Ellipse:e", "Image:i", "Label:l", "Line:li", "Path:p", "Polygon:po", "StackPanel:s", "Rectangle:r", "Canvas:inner" }, visitor.Visited);
        }

        [Fact]
        public void RenderPassThrowsForAnUnknownElement()
        {
            var drawing = XElement.Parse("<Canvas><TextBlock/></Canvas>");

            // Assert.Throws takes the exact type, so a subclass of NotImplementedException would
            // not pass.
            Assert.Throws<NotImplementedException>(() => new RecordingVisitor().VisitForRender(drawing, new XElement("dummy")));
        }
    }
}
