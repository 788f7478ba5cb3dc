/*
 * Renders an XAML-like element tree by drawing shapes straight into a DrawingContext, and builds a
 * right-click context menu from hit-tested areas. OnRender sizes the control from the root
 * element, then either redraws a cached list of draw objects for the same content and customize
 * properties, or runs a filter visitor and then a render visitor and caches what that pass
 * collected. Each Create method gets one element's effective attributes from
 * ReadAttributeNamesAndValues, which merges the element's own attributes, a referenced named style
 * and per-name customize properties. It then draws one draw object and appends it to DrawActions.
 * Positions become absolute by adding the Canvas.Left and Canvas.Top of every ancestor, and the
 * Areas list is shared with stack-panel draw objects and hit-tested on right click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes;
using Cyravex.Collections.Generic;
using Cyravex.Text;
using Cyravex.Windows.Controls.ContextMenu;
using Cyravex.Windows.Converters;
using Cyravex.Windows.DragAndDrop;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml
{
	/// <summary>
	/// A Control that overrides OnRender instead of using a visual tree, so nothing it draws is a
	/// separate element; hit-testing for menus goes through the Areas list rather than WPF
	/// hit-testing.
	/// </summary>
	public class XamlRenderer : Control
	{
		/// <summary>
		/// Attribute names that CustomizeWithAttributes and CustomizeWithStyleResource compare
		/// against; an attribute whose local name is not listed makes those methods throw.
		/// </summary>
		public struct AttributeKeys
		{
			public const string Angle = "Angle";
			public const string Background = "Background";
			public const string BorderBrush = "BorderBrush";
			public const string BorderThickness = "BorderThickness";
			public const string CanvasHeight = "Canvas.Height";
			public const string CanvasLeft = "Canvas.Left";
			public const string CanvasTop = "Canvas.Top";
			public const string CanvasWidth = "Canvas.Width";
			public const string Content = "Content";
			public const string Data = "Data";
			public const string Fill = "Fill";
			public const string FontFamily = "FontFamily";
			public const string FontSize = "FontSize";
			public const string FontStyle = "FontStyle";
			public const string FontWeight = "FontWeight";
			public const string Foreground = "Foreground";
			public const string Height = "Height";
			public const string HorizontalAlignment = "HorizontalAlignment";
			public const string HorizontalContentAlignment = "HorizontalContentAlignment";
			public const string Key = "Key";
			public const string Margin = "Margin";
			public const string Name = "Name";
			public const string Orientation = "Orientation";
			public const string Padding = "Padding";
			public const string Points = "Points";
            public const string Property = "Property";
            public const string RenderTransformOrigin = "RenderTransformOrigin";
			public const string Source = "Source";
			public const string Stretch = "Stretch";
			public const string Stroke = "Stroke";
			public const string StrokeDashArray = "StrokeDashArray";
		    public const string StrokeEndLineCap = "StrokeEndLineCap";
		    public const string StrokeLineJoin = "StrokeLineJoin";
			public const string StrokeThickness = "StrokeThickness";
			public const string Style = "Style";
			public const string Tag = "Tag";
			public const string Value = "Value";
			public const string VerticalAlignment = "VerticalAlignment";
			public const string VerticalContentAlignment = "VerticalContentAlignment";
			public const string Width = "Width";
			/// <summary>
			/// Lowercase on purpose: it matches the local name of an xmlns:x namespace declaration,
			/// which CustomizeWithAttributes skips along with the plain xmlns declaration.
			/// </summary>
			public const string X = "x";
			public const string X1 = "X1";
			public const string X2 = "X2";
			public const string Xmlns = "xmlns";
            public const string Y1 = "Y1";
			public const string Y2 = "Y2";
		}

        /// <summary>
        /// Attribute value constants; AlwaysVisible is the only one defined here.
        /// </summary>
        public struct AttributeValues
        {
            public const string AlwaysVisible = "AlwaysVisible";
        }

		/// <summary>
		/// Element local names of the supported shapes, containers, transforms and resource
		/// sections.
		/// </summary>
		public struct ElementNames
		{
			public const string Border = "Border";
			public const string Canvas = "Canvas";
            public const string CanvasRenderTransform = "Canvas.RenderTransform";
			public const string CanvasResources = "Canvas.Resources";
			public const string Ellipse = "Ellipse";
			public const string Image = "Image";
			public const string Label = "Label";
			public const string Line = "Line";
            public const string MatrixTransform = "MatrixTransform";
            public const string Path = "Path";
		    public const string Polygon = "Polygon";
			public const string Rectangle = "Rectangle";
			public const string ResourceDictionary = "ResourceDictionary";
            public const string RotateTransform = "RotateTransform";
			public const string ResourceDictionaryMergedDictionaries = "ResourceDictionary.MergedDictionaries";
			public const string TransformGroup = "TransformGroup";
            public const string TranslateTransform = "TranslateTransform";
			public const string StackPanel = "StackPanel";
			public const string StackPanelResources = "StackPanel.Resources";
		}

        /// <summary>
        /// Passed to the filter visitor as ShowAll. Its metadata has no AffectsRender flag, so
        /// changing it alone does not trigger a new render.
        /// </summary>
        public static DependencyProperty ShowOriginalProperty = DependencyProperty.Register("ShowOriginal", typeof(bool), typeof(XamlRenderer), new PropertyMetadata(false));

		/// <summary>
		/// The root element to draw. AffectsRender makes every change re-run OnRender, and OnRender
		/// draws nothing but the design-mode placeholder case while it is null.
		/// </summary>
		public static DependencyProperty XamlContentProperty = DependencyProperty.Register("XamlContent", typeof(XElement), typeof(XamlRenderer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Uniform factor that SetScaleTransformation applies as a LayoutTransform after each
        /// render; for example 2.0 doubles both axes.
        /// </summary>
        public static DependencyProperty XamlContentScaleFactorProperty = DependencyProperty.Register("XamlContentScaleFactor", typeof(double), typeof(XamlRenderer), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Per-name overrides applied last in ReadAttributeNamesAndValues. They are also part of
        /// the cache key, so the same content with other overrides is drawn fresh.
        /// </summary>
        public static DependencyProperty XamlContentCustomizePropertiesProperty = DependencyProperty.Register("XamlContentCustomizeProperties", typeof(IEnumerable<XamlRendererCustomizeProperty>), typeof(XamlRenderer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
            
        /// <summary>
        /// Control-wide menu items, shown only when a right click hits no area that offers its own
        /// items; read only on right click, so no render flag is needed.
        /// </summary>
        public static DependencyProperty XamlContextMenuProperty = DependencyProperty.Register("XamlContextMenu", typeof(IEnumerable<ContextMenuItem>), typeof(XamlRenderer), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Contexts handed to every stack-panel draw object, including cached ones, which OnRender
        /// rebinds to the current value before redrawing.
        /// </summary>
        public static DependencyProperty XamlAreasContextsProperty = DependencyProperty.Register("XamlAreasContexts", typeof(IEnumerable<IActionXamlRenderer>), typeof(XamlRenderer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Points the default style key at this type so a theme style defined for XamlRenderer is
        /// found.
        /// </summary>
        static XamlRenderer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XamlRenderer), new FrameworkPropertyMetadata(typeof(XamlRenderer)));
        }

        /// <summary>
        /// Hit areas that stack-panel draw objects receive by reference; GetXamlRendererArea
        /// searches this same list on right click.
        /// </summary>
        IList<XamlRendererArea> _areas = new List<XamlRendererArea>();
        /// <summary>
        /// Recreates the list if the field ever becomes null, so callers never get null.
        /// </summary>
        protected IList<XamlRendererArea> Areas => _areas ?? (_areas = new List<XamlRendererArea>());

        /// <summary>
        /// Every draw object made during an uncached render. OnRender clears it first and snapshots
        /// it into the cache afterwards.
        /// </summary>
        IList<IDrawObject> _drawActions;
        protected IList<IDrawObject> DrawActions => _drawActions ?? (_drawActions = new List<IDrawObject>());

        DragAndDropService _service;
        XamlRendererStyles _xamlRendererStyle;

        public bool ShowOriginal
        {
            get { return (bool)GetValue(ShowOriginalProperty); }
            set { SetValue(ShowOriginalProperty, value); }
        }

        public IEnumerable<IActionXamlRenderer> XamlAreasContexts
        {
            get { return (IEnumerable<IActionXamlRenderer>)GetValue(XamlAreasContextsProperty); }
            set { SetValue(XamlAreasContextsProperty, value); }
        }

        public XElement XamlContent
        {
            get { return (XElement)GetValue(XamlContentProperty); }
            set { SetValue(XamlContentProperty, value); }
        }

        public IEnumerable<XamlRendererCustomizeProperty> XamlContentCustomizeProperties
        {
            get { return (IEnumerable<XamlRendererCustomizeProperty>)GetValue(XamlContentCustomizePropertiesProperty); }
            set { SetValue(XamlContentCustomizePropertiesProperty, value); }
        }

        public IEnumerable<ContextMenuItem> XamlContextMenu
        {
            get { return (IEnumerable<ContextMenuItem>)GetValue(XamlContextMenuProperty); }
            set { SetValue(XamlContextMenuProperty, value); }
        }

        public double XamlContentScaleFactor
        {
            get { return (double)GetValue(XamlContentScaleFactorProperty); }
            set { SetValue(XamlContentScaleFactorProperty, value); }
        }

        /// <summary>
        /// Empties the shared cache, so the next render of any content goes through both visitor
        /// passes again.
        /// </summary>
        public static void CleanCache()
        {
            XamlRendererCache.ClearCache();
        }

        /// <summary>
        /// Draws a Border as a rectangle; its outline comes from BorderBrush and BorderThickness,
        /// unlike CreateCanvas, which uses Stroke and StrokeThickness.
        /// </summary>
        public void CreateBorder(DrawingContext drawingContext, XElement currentElement, XElement parentElement, IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var attributeValues = ReadAttributeNamesAndValues(currentElement, parentElement, xamlContentCustomizeProperties);

            // Canvas.Left and Canvas.Top already include the ancestors' offsets, added in
            // CustomizeWithAttributes.
            var rectangle = new DrawRectangle
            {
                CanvasLeft = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Left")),
                CanvasTop = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Top")),
                Width = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Width")),
                Height = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Height")),
                Background = XamlRendererConverters.ConvertStringInBrush(attributeValues.GetKeyValue("Background")),
                LineColor = XamlRendererConverters.ConvertStringInBrush(attributeValues.GetKeyValue("BorderBrush")),
                LineThickness = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("BorderThickness")),
            };

            rectangle.Draw(drawingContext);
            DrawActions.Add(rectangle);
        }

        /// <summary>
        /// Draws a Canvas as a rectangle with Background fill and a Stroke outline; its children
        /// are handled by the render visitor, not here.
        /// </summary>
        public void CreateCanvas(DrawingContext drawingContext, XElement currentElement, XElement parentElement, IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var attributeValues = ReadAttributeNamesAndValues(currentElement, parentElement, xamlContentCustomizeProperties);

            var rectangle = new DrawRectangle
            {
                CanvasLeft = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Left")),
                CanvasTop = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Top")),
                Width = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Width")),
                Height = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Height")),
                Background = XamlRendererConverters.ConvertStringInBrush(attributeValues.GetKeyValue("Background")),
                LineColor = XamlRendererConverters.ConvertStringInBrush(attributeValues.GetKeyValue("Stroke")),
                LineThickness = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("StrokeThickness"))
            };

            rectangle.Draw(drawingContext);
            DrawActions.Add(rectangle);
        }
        
        /// <summary>
        /// Fixed 30 by 100 gray block, so a designer shows a placeholder without parsing content or
        /// touching the style instance.
        /// </summary>
        void CreateDesignModeRectangle(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Gray, new Pen(Brushes.Gray, 1), new Rect(0, 0, 30, 100));
        }

        /// <summary>
        /// Converts the XAML box given by Canvas.Left, Canvas.Top, Width and Height into the center
        /// and radii form that DrawEllipse uses.
        /// </summary>
        public void CreateEllipse(DrawingContext drawingContext, XElement currentElement, XElement parentElement, IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var attributeValues = ReadAttributeNamesAndValues(currentElement, parentElement, xamlContentCustomizeProperties);

            // Radii are half the size: Width 40 and Height 20 give radii 20 and 10.
            var radiusWidth = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Width")) / 2;
            var radiusHeight = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Height")) / 2;

            // The center is the top-left corner plus the radii: Left 10 and Top 5 with radii 20
            // and 10 give (30, 15).
            var centerPoint = new Point(
                XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Left")) + radiusWidth,
                XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Top")) + radiusHeight);

            var ellipse = new DrawEllipse
            {
                Background = XamlRendererConverters.ConvertStringInBrush(attributeValues.GetKeyValue("Fill")),
                LineColor = XamlRendererConverters.ConvertStringInBrush(attributeValues.GetKeyValue("Stroke")),
                LineThickness = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("StrokeThickness")),
                CenterPoint = centerPoint,
                RadiusWidth = radiusWidth,
                RadiusHeight = radiusHeight
            };

            ellipse.Draw(drawingContext);
            DrawActions.Add(ellipse);
        }

        /// <summary>
        /// Builds the text used by CreateLabel and returns its outline geometry, which is measured
        /// at the origin so the caller can read how far the glyphs extend from it.
        /// </summary>
        FormattedText CreateFormattedText(Dictionary<string, string> drawingParameter, string content, out Geometry textGeometry)
        {
            var fontFamily = drawingParameter.GetKeyValue("FontFamily");
            // Without a FontFamily, a fixed fallback family name is used.
            if (string.IsNullOrEmpty(fontFamily))
            {
                fontFamily = "XOUMEG S57";
            }
            // Foreground falls back to black when no value was merged in for it.
            var formatted = new FormattedText(content ?? string.Empty, CultureInfo.CurrentCulture, 
                FlowDirection.LeftToRight, new Typeface(fontFamily),
                XamlRendererConverters.ConvertStringInDouble(drawingParameter.GetKeyValue("FontSize")),
                (Brush)new BrushConverter().ConvertFrom(drawingParameter.GetKeyValue("Foreground") ?? "Black"));

            // FontWeight is only set when present and convertible; otherwise the FormattedText
            // default stays.
            if (!string.IsNullOrEmpty(drawingParameter.GetKeyValue("FontWeight")))
            {
                var fontWeight = new FontWeightConverter().ConvertFromString(drawingParameter.GetKeyValue("FontWeight"));
                if (fontWeight != null)
                {
                    formatted.SetFontWeight((FontWeight)fontWeight);
                }
            }

            // An empty FontStyle gives Normal; any other value goes through FontStyleConverter.
            formatted.SetFontStyle(string.IsNullOrEmpty(drawingParameter.GetKeyValue("FontStyle")) ? FontStyles.Normal : (FontStyle)new FontStyleConverter().ConvertFromString(drawingParameter.GetKeyValue("FontStyle")));

            // Built at (0, 0), so Bounds.Left and Bounds.Top are the glyph offsets relative to the
            // text origin.
            textGeometry = formatted.BuildGeometry(new Point(0, 0));

            return formatted;
        }

        /// <summary>
        /// Draws a bitmap from a file next to the executing assembly. A missing Source or file
        /// still records a transparent rectangle with the same bounds, so the draw list and cache
        /// keep one entry for the element.
        /// </summary>
        public void CreateImage(DrawingContext drawingContext, XElement currentElement, XElement parentElement, IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            // The base directory for Source lookups is the folder holding the executing assembly,
            // not the current working directory.
            var assemblyLocation = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var attributeValues = ReadAttributeNamesAndValues(currentElement, parentElement, xamlContentCustomizeProperties);

            // No Source after merging attributes, style and customize properties: record an
            // invisible placeholder and stop.
            if (string.IsNullOrEmpty(attributeValues.GetKeyValue("Source")))
            {
                var drawingRectangleNoInformation = new DrawRectangle
                {
                    CanvasLeft = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Left")),
                    CanvasTop = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Top")),
                    Width = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Width")),
                    Height = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Height")),
                    Background = Brushes.Transparent,
                    LineColor = Brushes.Transparent,
                    LineThickness = 0
                };
                drawingRectangleNoInformation.Draw(drawingContext);
                DrawActions.Add(drawingRectangleNoInformation);
                return;
            }

            // Source is appended to the assembly directory and an ArticleGraphics folder segment
            // to form an absolute file URI.
            var absoluteSource = new Uri(assemblyLocation + @".\ArticleGraphics\" + attributeValues.GetKeyValue("Source"), UriKind.Absolute);

            // The file check uses LocalPath of the built URI.
            if (!System.IO.File.Exists(absoluteSource.LocalPath))
            {
                var drawingRectangleNoFile = new DrawRectangle
                {
                    CanvasLeft = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Left")),
                    CanvasTop = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Top")),
                    Width = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Width")),
                    Height = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Height")),
                    Background = Brushes.Transparent,
                    LineColor = Brushes.Transparent,
                    LineThickness = 0
                };
                drawingRectangleNoFile.Draw(drawingContext);
                DrawActions.Add(drawingRectangleNoFile);
                return;
            }

            // Stretch comes from the merged Stretch value via ConvertStringInStretch.
            var image = new DrawImage
            {
                CanvasLeft = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Left")),
                CanvasTop = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Top")),
                Width = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Width")),
                Height = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Height")),
                ImageUri = absoluteSource,
                Stretch = XamlRendererConverters.ConvertStringInStretch(attributeValues.GetKeyValue("Stretch"))
            };

            image.Draw(drawingContext);
            DrawActions.Add(image);
        }

        /// <summary>
        /// Draws a Label's Content as text, optionally rotated, shifted so the glyph outline starts
        /// at the element's Canvas.Left and Canvas.Top.
        /// </summary>
        public void CreateLabel(DrawingContext drawingContext, XElement currentElement, XElement parentElement, IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var attributeValues = ReadAttributeNamesAndValues(currentElement, parentElement, xamlContentCustomizeProperties);
            Geometry textGeometry;
            var formattedText = CreateFormattedText(attributeValues, attributeValues.GetKeyValue("Content"), out textGeometry);
            RotateTransform rotate = null;
            // Only direct children named RotateTransform are searched, and only the first one's
            // Angle is used; if that first child has no Angle, no rotation is applied.
            var rotateAttribute = currentElement.Elements().Where(elem => elem.Name.LocalName == "RotateTransform").Select(elem => elem.Attribute("Angle")).FirstOrDefault();
            if (rotateAttribute != null)
            {
                rotate = new RotateTransform(XamlRendererConverters.ConvertStringInDouble(rotateAttribute.Value))
                {
                    CenterX = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Left")),
                    CenterY = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Top"))
                };
            }
            // The position adds the absolute size of the geometry's left and top offsets: Left 10
            // with Bounds.Left -2 or 2 both gives 12, and Top 5 with Bounds.Top 3 gives 8.
            var label = new DrawText
            {
                CanvasLeft = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Left")) + (textGeometry.Bounds.Left < 0 ? textGeometry.Bounds.Left * -1 : textGeometry.Bounds.Left),
                CanvasTop = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Top")) + (textGeometry.Bounds.Top < 0 ? textGeometry.Bounds.Top * -1 : textGeometry.Bounds.Top),
                FormattedText = formattedText,
                RotateTransform = rotate
            };
            label.Draw(drawingContext);
            DrawActions.Add(label);
        }

        /// <summary>
        /// Draws a straight line; X1, X2, Y1 and Y2 already carry the ancestors' offsets from
        /// CustomizeWithAttributes.
        /// </summary>
        public void CreateLine(DrawingContext drawingContext, XElement currentElement, XElement parentElement, IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var attributeValues = ReadAttributeNamesAndValues(currentElement, parentElement, xamlContentCustomizeProperties);

            var element = new DrawLine
            {
                LineColor = XamlRendererConverters.ConvertStringInBrush(attributeValues.GetKeyValue("Stroke")),
                LineThickness = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("StrokeThickness")),
                X1 = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("X1")),
                X2 = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("X2")),
                Y1 = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Y1")),
                Y2 = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Y2"))
            };

            element.Draw(drawingContext);
            DrawActions.Add(element);
        }

        /// <summary>
        /// Draws Data as geometry, moved by a translate transform to its absolute position. It
        /// supports a dashed pen and a line cap taken from StrokeEndLineCap.
        /// </summary>
        public void CreatePath(DrawingContext drawingContext, XElement currentElement, XElement parentElement, IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var attributeValues = ReadAttributeNamesAndValues(currentElement, parentElement, xamlContentCustomizeProperties);
            var geometry = XamlRendererConverters.ConvertStringToGeometry(attributeValues.GetKeyValue("Data"));
            // When the element has its own Canvas.Left, CustomizeWithAttributes already added the
            // ancestors' offsets, so 0 is added here; otherwise the offset is added now. Parents
            // summing to 30 with no attribute give a translation of 30.
            var parentLeft = currentElement.Attribute(XamlRenderer.AttributeKeys.CanvasLeft) == null ? GetParentCanvasLeft(parentElement) : 0;
            var left = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue(XamlRenderer.AttributeKeys.CanvasLeft));
            attributeValues.SetKeyValue(XamlRenderer.AttributeKeys.CanvasLeft, (parentLeft + left).ToString(CultureInfo.InvariantCulture));
            var parentTop = currentElement.Attribute(XamlRenderer.AttributeKeys.CanvasTop) == null ? GetParentCanvasTop(parentElement) : 0;
            var top = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue(XamlRenderer.AttributeKeys.CanvasTop));
            attributeValues.SetKeyValue(XamlRenderer.AttributeKeys.CanvasTop, (parentTop + top).ToString(CultureInfo.InvariantCulture));
            // Data coordinates stay relative; the translation places the whole geometry.
            var translateTransform = new TranslateTransform
            {
                X = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Left")),
                Y = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Top"))
            };
            var pen = new Pen(XamlRendererConverters.ConvertStringInBrush(attributeValues.GetKeyValue("Stroke")), XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("StrokeThickness")));
            // StrokeDashArray is parsed with DoubleCollection.Parse, so "2 1" means dash 2 and gap
            // 1, in units of pen thickness.
            if (!string.IsNullOrEmpty(attributeValues.GetKeyValue(XamlRenderer.AttributeKeys.StrokeDashArray)))
            {
                pen.DashStyle = new DashStyle
                {
                    Dashes = DoubleCollection.Parse(attributeValues.GetKeyValue(XamlRenderer.AttributeKeys.StrokeDashArray))
                };
            }
            // The single StrokeEndLineCap value is applied to both the start and end caps.
            if (!string.IsNullOrEmpty(attributeValues.GetKeyValue(XamlRenderer.AttributeKeys.StrokeEndLineCap)))
		    {
		        pen.EndLineCap = XamlRendererConverters.ConvertEndLineCap(attributeValues.GetKeyValue(XamlRenderer.AttributeKeys.StrokeEndLineCap));
		        pen.StartLineCap = XamlRendererConverters.ConvertEndLineCap(attributeValues.GetKeyValue(XamlRenderer.AttributeKeys.StrokeEndLineCap));
		    }
		    var drawGeometry = new DrawGeometry
			{
				Background = XamlRendererConverters.ConvertStringInBrush(attributeValues.GetKeyValue("Fill")),
				GeometryPen = pen,
				Geometry = geometry,
				TranslateTransform = translateTransform
			};

			drawGeometry.Draw(drawingContext);
			DrawActions.Add(drawGeometry);
		}

        /// <summary>
        /// Draws a closed, filled figure through Points, each point moved by the summed Canvas.Left
        /// and Canvas.Top of all ancestors.
        /// </summary>
        public void CreatePolygon(DrawingContext drawingContext, XElement currentElement, XElement parentElement, IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var attributeValues = ReadAttributeNamesAndValues(currentElement, parentElement, xamlContentCustomizeProperties);
            var points = XamlRendererConverters.ConvertStringToPointCollection(attributeValues.GetKeyValue("Points"));
            // With no parsable points, nothing is drawn and nothing is added to DrawActions.
            if (points == null || points.Count <= 0)
            {
                return;
            }
            var streamGeometry = new StreamGeometry();
            // Disposing the StreamGeometryContext at the end of the using block finishes the
            // geometry, and it must be finished before DrawGeometry uses it.
            using (var geometryContext = streamGeometry.Open())
            {
                var pointCollection = new PointCollection();
                // Only ancestor offsets apply here; the polygon's own merged Canvas.Left and
                // Canvas.Top are not read.
                var parentLeft = GetParentCanvasLeft(parentElement);
                var parentTop = GetParentCanvasTop(parentElement);
                foreach (var point in points)
                {
                    pointCollection.Add(new Point(parentLeft + point.X, parentTop + point.Y));
                }
                // The figure starts at the first point and is marked filled and closed, so the
                // last point joins back to the first.
                geometryContext.BeginFigure(pointCollection[0], true, true);
                geometryContext.PolyLineTo(pointCollection, true, true);
            }

            var geometry = new DrawGeometry
            {
                LineColor = XamlRendererConverters.ConvertStringInBrush(attributeValues.GetKeyValue("Stroke")),
                LineThickness = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("StrokeThickness")),
                Background = XamlRendererConverters.ConvertStringInBrush(attributeValues.GetKeyValue("Fill")),
                Geometry = streamGeometry
            };

            geometry.Draw(drawingContext);
            DrawActions.Add(geometry);
        }

        /// <summary>
        /// Draws a Rectangle filled with Fill; DrawRectangle gets no line color or thickness here.
        /// </summary>
        public void CreateRectangle(DrawingContext drawingContext, XElement currentElement, XElement parentElement, IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var attributeValues = ReadAttributeNamesAndValues(currentElement, parentElement, xamlContentCustomizeProperties);

            var rectangle = new DrawRectangle
            {
                CanvasLeft = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Left")),
                CanvasTop = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Top")),
                Width = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Width")),
                Height = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Height")),
                Background = XamlRendererConverters.ConvertStringInBrush(attributeValues.GetKeyValue("Fill"))
            };

            rectangle.Draw(drawingContext);
            DrawActions.Add(rectangle);
        }

        /// <summary>
        /// Draws a StackPanel as a rectangle whose draw object also keeps the source element, the
        /// shared Areas list and the area contexts.
        /// </summary>
        public void CreateStackPanel(DrawingContext drawingContext, XElement currentElement, XElement parentElement, IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties, IEnumerable<IActionXamlRenderer> xamlAreasContexts)
        {
            var attributeValues = ReadAttributeNamesAndValues(currentElement, parentElement, xamlContentCustomizeProperties);

            // The Areas passed here is the same list GetXamlRendererArea searches on right click.
            var stackPanel = new DrawActionRectangle
            {
                CanvasLeft = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Left")),
                CanvasTop = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Canvas.Top")),
                Width = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Width")),
                Height = XamlRendererConverters.ConvertStringInDouble(attributeValues.GetKeyValue("Height")),
                Background = XamlRendererConverters.ConvertStringInBrush(attributeValues.GetKeyValue("Background")),
                XamlContent = currentElement,
                XamlRenderAreas = Areas,
                XamlAreasContexts = xamlAreasContexts
            };

            stackPanel.Draw(drawingContext);
            DrawActions.Add(stackPanel);
        }

        /// <summary>
        /// Copies one element's attributes into resultDictionary under canonical keys and picks up
        /// a referenced style into styleDictionary. Position values get the ancestors' Canvas
        /// offsets added; any other known key is copied as written, and an unknown attribute name
        /// throws.
        /// </summary>
        void CustomizeWithAttributes(XElement element, XElement parentElement, Dictionary<string, string> resultDictionary, out Dictionary<string, string> styleDictionary)
        {
            // Stays empty unless a Style attribute is found, so CustomizeWithStyleResource then
            // has nothing to apply.
            styleDictionary = new Dictionary<string, string>();
            foreach (var attribute in element.Attributes())
            {
                switch (attribute.Name.LocalName)
                {
                    // Tag, namespace declarations, Margin and Orientation are accepted but not
                    // stored.
                    case AttributeKeys.Tag:
                    case AttributeKeys.Xmlns:
                    case AttributeKeys.X:
                    case AttributeKeys.Margin:
                    case AttributeKeys.Orientation:
                        break;
                    case AttributeKeys.Angle:
                        resultDictionary.SetKeyValue(AttributeKeys.Angle, attribute.Value);
                        break;
                    case AttributeKeys.Background:
                        resultDictionary.SetKeyValue(AttributeKeys.Background, attribute.Value);
                        break;
                    case AttributeKeys.BorderBrush:
                        resultDictionary.SetKeyValue(AttributeKeys.BorderBrush, attribute.Value);
                        break;
                    case AttributeKeys.BorderThickness:
                        resultDictionary.SetKeyValue(AttributeKeys.BorderThickness, attribute.Value);
                        break;
                    // Stored as absolute: Canvas.Left 3 under a parent at 10 whose parent is at 5
                    // becomes "18", written with the invariant culture.
                    case AttributeKeys.CanvasLeft:
                        var parentLeft = GetParentCanvasLeft(parentElement);
                        resultDictionary.SetKeyValue(AttributeKeys.CanvasLeft, (XamlRendererConverters.ConvertStringInDouble(attribute.Value)+parentLeft).ToString(CultureInfo.InvariantCulture));
                        break;
                    case AttributeKeys.CanvasTop:
                        var parentTop = GetParentCanvasTop(parentElement);
                        resultDictionary.SetKeyValue(AttributeKeys.CanvasTop, (XamlRendererConverters.ConvertStringInDouble(attribute.Value) + parentTop).ToString(CultureInfo.InvariantCulture));
                        break;
                    case AttributeKeys.Content:
                        resultDictionary.SetKeyValue("Content", attribute.Value);
                        break;
                    case AttributeKeys.Data:
                        resultDictionary.SetKeyValue("Data", attribute.Value);
                        break;
                    case AttributeKeys.Fill:
                        resultDictionary.SetKeyValue(AttributeKeys.Fill, attribute.Value);
                        break;
                    // Height and Canvas.Height share one key, so when both appear the one later in
                    // attribute order wins; Width below works the same way.
                    case AttributeKeys.Height: 
                    case AttributeKeys.CanvasHeight:
                        resultDictionary.SetKeyValue(AttributeKeys.Height, attribute.Value);
                        break;
                    case AttributeKeys.Name:
                        resultDictionary.SetKeyValue(AttributeKeys.Name, attribute.Value);
                        break;
                    case AttributeKeys.Points:
                        resultDictionary.SetKeyValue(AttributeKeys.Points, attribute.Value);
                        break;
                    case AttributeKeys.RenderTransformOrigin:
                        resultDictionary.SetKeyValue(AttributeKeys.RenderTransformOrigin, attribute.Value);
                        break;
                    case AttributeKeys.Source:
                        resultDictionary.SetKeyValue(AttributeKeys.Source, attribute.Value);
                        break;
                    case AttributeKeys.Stretch:
                        resultDictionary.SetKeyValue(AttributeKeys.Stretch, attribute.Value);
                        break;
                    case AttributeKeys.Stroke:
                        resultDictionary.SetKeyValue(AttributeKeys.Stroke, attribute.Value);
                        break;
                    case AttributeKeys.StrokeDashArray:
                        resultDictionary.SetKeyValue(AttributeKeys.StrokeDashArray, attribute.Value);
                        break;
                    case AttributeKeys.StrokeEndLineCap:
                        resultDictionary.SetKeyValue(AttributeKeys.StrokeEndLineCap, attribute.Value);
                        break;
                    case AttributeKeys.StrokeLineJoin:
                        resultDictionary.SetKeyValue(AttributeKeys.StrokeLineJoin, attribute.Value);
                        break; 
                    case AttributeKeys.StrokeThickness:
                        resultDictionary.SetKeyValue(AttributeKeys.StrokeThickness, attribute.Value);
                        break;
                    // The style name is taken from a resource reference; a name the style instance
                    // does not know throws instead of drawing without the style.
                    case AttributeKeys.Style:
                        var resName = GetResourceName(attribute.Value);
                        styleDictionary = XamlRendererStyles.GetInstance().GetStyleByStyleName(resName);
                        if(styleDictionary == null)
                            throw new Exception(@"There is no entry '" + resName + @"' in the style file.");
                        break;
                    case AttributeKeys.Width: 
                    case AttributeKeys.CanvasWidth:
                        resultDictionary.SetKeyValue(AttributeKeys.Width, attribute.Value);
                        break;
                    // Line endpoints get the same ancestor offsets as Canvas.Left and Canvas.Top,
                    // so X1 2 under a parent at 10 becomes 12.
                    case AttributeKeys.X1:
                        parentLeft = GetParentCanvasLeft(parentElement);
                        resultDictionary.SetKeyValue(AttributeKeys.X1, (XamlRendererConverters.ConvertStringInDouble(attribute.Value)+parentLeft).ToString(CultureInfo.InvariantCulture));
                        break;
                    case AttributeKeys.X2:
                        parentLeft = GetParentCanvasLeft(parentElement);
                        resultDictionary.SetKeyValue(AttributeKeys.X2, (XamlRendererConverters.ConvertStringInDouble(attribute.Value) + parentLeft).ToString(CultureInfo.InvariantCulture));
                        break;
                    case AttributeKeys.Y1:
                        parentTop = GetParentCanvasTop(parentElement);
                        resultDictionary.SetKeyValue(AttributeKeys.Y1, (XamlRendererConverters.ConvertStringInDouble(attribute.Value) + parentTop).ToString(CultureInfo.InvariantCulture));
                        break;
                    case AttributeKeys.Y2:
                        parentTop = GetParentCanvasTop(parentElement);
                        resultDictionary.SetKeyValue(AttributeKeys.Y2, (XamlRendererConverters.ConvertStringInDouble(attribute.Value) + parentTop).ToString(CultureInfo.InvariantCulture));
                        break;
                    case AttributeKeys.FontFamily:
                        resultDictionary.SetKeyValue(AttributeKeys.FontFamily, attribute.Value);
                        break;
                    case AttributeKeys.FontWeight:
                        resultDictionary.SetKeyValue(AttributeKeys.FontWeight, attribute.Value);
                        break;
                    case AttributeKeys.FontSize:
                        resultDictionary.SetKeyValue(AttributeKeys.FontSize, attribute.Value);
                        break;
                    case AttributeKeys.FontStyle:
                        resultDictionary.SetKeyValue(AttributeKeys.FontStyle, attribute.Value);
                        break;
                    case AttributeKeys.VerticalAlignment:
                        resultDictionary.SetKeyValue(AttributeKeys.VerticalAlignment, attribute.Value);
                        break;
                    case AttributeKeys.VerticalContentAlignment:
                        resultDictionary.SetKeyValue(AttributeKeys.VerticalContentAlignment, attribute.Value);
                        break;
                    case AttributeKeys.HorizontalAlignment:
                        resultDictionary.SetKeyValue(AttributeKeys.HorizontalAlignment, attribute.Value);
                        break;
                    case AttributeKeys.HorizontalContentAlignment:
                        resultDictionary.SetKeyValue(AttributeKeys.HorizontalContentAlignment, attribute.Value);
                        break;
                    case AttributeKeys.Foreground:
                        resultDictionary.SetKeyValue(AttributeKeys.Foreground, attribute.Value);
                        break;
                    case AttributeKeys.Padding:
                        resultDictionary.SetKeyValue(AttributeKeys.Padding, attribute.Value);
                        break;
                    // Any attribute not named above stops the render with an exception naming it.
                    default:
                        throw new Exception("no valid attribute key (\"" + attribute.Name.LocalName + "\")");
                }
            }
        }

        /// <summary>
        /// Fills gaps in the merged values from a named style without overriding the element's own
        /// attributes. Numeric keys count as unset when they parse to zero, and text keys when they
        /// are absent; an unlisted style key throws.
        /// </summary>
        void CustomizeWithStyleResource(Dictionary<string, string> customizeElementDictionary, Dictionary<string, string> styleDictionary)
        {
            foreach (var styleElement in styleDictionary)
            {
                switch (styleElement.Key)
                {
                    // An explicit Width of 0 counts as unset and is replaced by the style's Width;
                    // Height and StrokeThickness follow the same rule.
                    case AttributeKeys.Width:
                        if (Math.Abs(XamlRendererConverters.ConvertStringInDouble(customizeElementDictionary.GetKeyValue(AttributeKeys.Width)) - 0) < double.Epsilon)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.Width, styleElement.Value);
                        }
                        break;
                    case AttributeKeys.Height:
                        if (Math.Abs(XamlRendererConverters.ConvertStringInDouble(customizeElementDictionary.GetKeyValue(AttributeKeys.Height)) - 0) < double.Epsilon)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.Height, styleElement.Value);
                        }
                        break;
                    // Text keys are only filled when no value exists at all; an attribute given as
                    // an empty string is kept.
                    case AttributeKeys.Background:
                        if (customizeElementDictionary.GetKeyValue(AttributeKeys.Background) == null)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.Background, styleElement.Value);
                        }
                        break;
                    case AttributeKeys.Fill:
                        if (customizeElementDictionary.GetKeyValue(AttributeKeys.Fill) == null)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.Fill, styleElement.Value);
                        }
                        break;
                    case AttributeKeys.Stroke:
                        if (customizeElementDictionary.GetKeyValue(AttributeKeys.Stroke) == null)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.Stroke, styleElement.Value);
                        }
                        break;
                    case AttributeKeys.StrokeThickness:
                        if (Math.Abs(XamlRendererConverters.ConvertStringInDouble(customizeElementDictionary.GetKeyValue(AttributeKeys.StrokeThickness)) - 0) < double.Epsilon)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.StrokeThickness, styleElement.Value);
                        }
                        break;
                    case AttributeKeys.FontFamily:
                        if (customizeElementDictionary.GetKeyValue(AttributeKeys.FontFamily) == null)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.FontFamily, styleElement.Value);
                        }
                        break;
                    case AttributeKeys.FontWeight:
                        if (customizeElementDictionary.GetKeyValue(AttributeKeys.FontWeight) == null)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.FontWeight, styleElement.Value);
                        }
                        break;
                    case AttributeKeys.FontSize:
                        if (customizeElementDictionary.GetKeyValue(AttributeKeys.FontSize) == null)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.FontSize, styleElement.Value);
                        }
                        break;
                    case AttributeKeys.FontStyle:
                        if (customizeElementDictionary.GetKeyValue(AttributeKeys.FontStyle) == null)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.FontStyle, styleElement.Value);
                        }
                        break;
                    case AttributeKeys.VerticalAlignment:
                        if (customizeElementDictionary.GetKeyValue(AttributeKeys.VerticalAlignment) == null)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.VerticalAlignment, styleElement.Value);
                        }
                        break;
                    case AttributeKeys.HorizontalAlignment:
                        if (customizeElementDictionary.GetKeyValue(AttributeKeys.HorizontalAlignment) == null)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.HorizontalAlignment, styleElement.Value);
                        }
                        break;
                    case AttributeKeys.Foreground:
                        if (customizeElementDictionary.GetKeyValue(AttributeKeys.Foreground) == null)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.Foreground, styleElement.Value);
                        }
                        break;
                    case AttributeKeys.Padding:
                        if (customizeElementDictionary.GetKeyValue(AttributeKeys.Padding) == null)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.Padding, styleElement.Value);
                        }
                        break;
                    case AttributeKeys.Data:
                        if (customizeElementDictionary.GetKeyValue(AttributeKeys.Data) == null)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.Data, styleElement.Value);
                        }
                        break;
                    case AttributeKeys.StrokeDashArray:
                        if (customizeElementDictionary.GetKeyValue(AttributeKeys.StrokeDashArray) == null)
                        {
                            customizeElementDictionary.SetKeyValue(AttributeKeys.StrokeDashArray, styleElement.Value);
                        }
                        break; 
                    // A Tag inside a style is rejected, because each element must carry its own
                    // Tag for the visibility handling.
                    case AttributeKeys.Tag:
                        throw new Exception("attribute key (\"" + styleElement.Key + "\") must be defined for each element due to visibility.");
                    default:
                        throw new Exception("no valid attribute key (\"" + styleElement.Key + "\")");
                }
            }
        }

        /// <summary>
        /// Applies the overrides whose PropertyName equals the element's unqualified Name
        /// attribute, overwriting values from attributes and style. Values are stored as given,
        /// without the ancestor offsets that CustomizeWithAttributes adds.
        /// </summary>
        void CustomizeWithXamlContentCustomizeProperties(XElement element, Dictionary<string, string> customizeElementDictionary, IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            // Elements without a Name attribute cannot be targeted by overrides.
            var customizeAttribute = element.Attribute(AttributeKeys.Name);
            if (customizeAttribute == null)
                return;

            if (xamlContentCustomizeProperties == null)
                return;

            // Entries are applied in order, so when two target the same attribute the later one
            // wins; entries with a null Attribute are skipped.
            foreach (var customizeProperty in xamlContentCustomizeProperties)
            {
                if (customizeProperty.PropertyName == customizeAttribute.Value && customizeProperty.Attribute != null)
                {
                    customizeElementDictionary.SetKeyValue(customizeProperty.Attribute, customizeProperty.PropertyValue);
                }
            }

        }

        /// <summary>
        /// Follows first children down to the deepest element, then registers the Source of that
        /// element and each of its siblings with the style instance's resource dictionary.
        /// </summary>
        public void FilterCanvasResource(XElement currentElement)
        {
            // Only the first child at each level is followed, so resource lists in later branches
            // are not reached.
            var leafElement = currentElement;
            while (leafElement != null && leafElement.HasElements)
            {
                leafElement = leafElement.Elements().FirstOrDefault();
            }
            // A root without children is its own leaf and has no parent, so nothing is registered.
            if (leafElement != null && leafElement.Parent != null)
            {
                foreach (var siblingElement in leafElement.Parent.Elements())
                {
                    var attr = siblingElement.Attribute(XName.Get("Source"));
                    if (attr != null)
                    {
                        XamlRendererStyles.GetInstance().AddElementToResourceDictionary(attr.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Sums Canvas.Left of parentElement and all its ancestors up to the root. An element
        /// without the attribute adds 0, so offsets 10 and 5 along the chain give 15.
        /// </summary>
        double GetParentCanvasLeft(XElement parentElement)
        {
            if (parentElement == null)
                return 0;

            // Matches by local name, so a Canvas.Left in any namespace counts.
            var left = parentElement.Attributes().Where(xAttribute => xAttribute.Name.LocalName == AttributeKeys.CanvasLeft).Select(xAttribute => XamlRendererConverters.ConvertStringInDouble(xAttribute.Value)).FirstOrDefault();
            if (parentElement.Parent != null)
            {
                left += GetParentCanvasLeft(parentElement.Parent);
            }
            return left;
        }

        double GetParentCanvasTop(XElement parentElement)
        {
            if (parentElement == null)
                return 0;

            var top = parentElement.Attributes().Where(xAttribute => xAttribute.Name.LocalName == AttributeKeys.CanvasTop).Select(xAttribute => XamlRendererConverters.ConvertStringInDouble(xAttribute.Value)).FirstOrDefault();
            if (parentElement.Parent != null)
            {
                top += GetParentCanvasTop(parentElement.Parent);
            }
            return top;
        }
                
        /// <summary>
        /// Gets the key out of a markup reference: "{StaticResource Name}" splits on the space into
        /// "{StaticResource" and "Name}", and the text before the brace gives "Name". Any other
        /// shape returns an empty string.
        /// </summary>
        string GetResourceName(string resourceString)
        {
            if (resourceString.Contains("StaticResource") || resourceString.Contains("DynamicResource"))
            {
                var resourceNameSplittedBlank = resourceString.SplitOnSeperator(" ");
                // Exactly two space-separated parts are required; extra spaces inside the braces
                // give the empty result.
                if (resourceNameSplittedBlank.Length == 2)
                    return resourceNameSplittedBlank[1].Substring(0, resourceNameSplittedBlank[1].IndexOf("}", StringComparison.Ordinal));
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the first area whose rectangle contains the point, edges included, or null.
        /// </summary>
        XamlRendererArea GetXamlRendererArea(Point point)
        {
            // If any area lacks an ActionXamlRenderer, no area is returned at all, so the caller
            // falls back to the control-wide menu.
            if (Areas.Any(item => (item.ActionXamlRenderer == null)))
                return null;

            return Areas.FirstOrDefault(area =>
                point.X >= area.StartX && point.Y >= area.StartY
                && point.X <= area.StartX + area.Width && point.Y <= area.StartY + area.Height);
        }

        /// <summary>
        /// Builds the context menu before WPF opens it: an area hit with its own items wins over
        /// XamlContextMenu. The menu opens at the click point, and a click that yields no items
        /// leaves the previous ContextMenu in place.
        /// </summary>
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // The menu items go through the application resource MenuItemConvert; if it is not a
            // MenuItemConverter, the handler returns before calling base.
            var converter = Application.Current.FindResource("MenuItemConvert") as MenuItemConverter;
            if (converter == null)
                return;

            var point = e.GetPosition(this);
            var xamlContentArea = GetXamlRendererArea(point);
            // When a hit area has items that convert to an empty list, the control-wide menu is
            // not used as a fallback, because of the else branch.
            if (xamlContentArea != null && xamlContentArea.ActionXamlRenderer.ContextMenuItems != null)
            {
                var contextItems = converter.Convert(xamlContentArea.ActionXamlRenderer.ContextMenuItems, null, null, null) as List<object>;
                if (contextItems != null && contextItems.Any())
                {
                    ContextMenu = new ContextMenu
                    {
                        ItemsSource = contextItems,
                        PlacementRectangle = new Rect(point.X, point.Y, 0, 0)
                    };
                }
            }
            else if (XamlContextMenu != null && XamlContextMenu.Any())
            {
                var contextItems = converter.Convert(XamlContextMenu, null, null, null) as List<object>;
                if (contextItems != null && contextItems.Any())
                {
                    ContextMenu = new ContextMenu
                    {
                        ItemsSource = contextItems,
                        PlacementRectangle = new Rect(point.X, point.Y, 0, 0)
                    };
                }
            }
            // Called after ContextMenu is replaced, so the normal right-click handling opens the
            // new menu.
            base.OnPreviewMouseRightButtonDown(e);
        }

        /// <summary>
        /// Draws the content either from the cache or through two visitor passes, then applies the
        /// scale factor. Each draw object draws itself into the render's DrawingContext.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // In a designer only the placeholder is drawn, so no content, style file or cache is
            // touched.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                CreateDesignModeRectangle(drawingContext);
                return;
            }

            base.OnRender(drawingContext);

            if (XamlContent == null)
                return;

            if (_service == null)
                _service = new DragAndDropService();

            if (_xamlRendererStyle == null)
                _xamlRendererStyle = XamlRendererStyles.GetInstance();

            // Sizes the control from the root's Width and Height before drawing, on both the
            // cached and the uncached path.
            SetBaseProperties();

            // The cache key is the content plus the customize properties, so changing either
            // misses the cache and rebuilds the draw list.
            var drawObjects = XamlRendererCache.GetFromCache(XamlContent, XamlContentCustomizeProperties);
            if (drawObjects != null) //cache found
            {
                foreach (var drawObject in drawObjects)
                {
                    // Contexts and the Areas list are not part of the cache key, so cached
                    // stack-panel objects are rebound to the current ones before drawing.
                    if (drawObject is DrawActionRectangle actionRectangle)
                    {
                        actionRectangle.XamlAreasContexts = XamlAreasContexts;
                        actionRectangle.XamlRenderAreas = Areas;
                        drawObject.Draw(drawingContext);
                        continue;
                    }
                    drawObject.Draw(drawingContext);
                }
                SetScaleTransformation();
                return;
            }

            //########################### CACHE NOT FOUND###############
            DrawActions.Clear();
            // The first pass filters and rearranges the tree under a throwaway root, with
            // ShowOriginal controlling ShowAll; its result becomes the input of the second pass.
            var parentFirstPass = new XElement("dummy");
            var xamlVisitorFilter = new XamlVisitorFilter(this, XamlContentCustomizeProperties) { ShowAll = ShowOriginal };
            xamlVisitorFilter.VisitSimple(XamlContent, parentFirstPass);
            parentFirstPass = xamlVisitorFilter.TransformedElement;

            //draw sorted elements
            var parentSecondPass = new XElement("dummy");
            // The second pass draws the filtered tree; the Create methods it leads to each draw
            // one object and append it to DrawActions.
            var xamlVisitorDraw = new XamlVisitorRender(this, drawingContext, XamlContentCustomizeProperties, XamlAreasContexts);
            xamlVisitorDraw.VisitForRender(parentFirstPass, parentSecondPass);
            SetScaleTransformation();

            // ToList stores a copy of the collected objects, so the next Clear on a miss does not
            // empty the cached entry.
            XamlRendererCache.AddToCache(DrawActions.ToList(), XamlContent, XamlContentCustomizeProperties);
	    }
        
        /// <summary>
        /// Merges one element's values in a fixed order: own attributes first, then style values
        /// only where missing or zero, then customize overrides that replace anything. Fill Red on
        /// the element with style Fill Blue gives Red, and an override Fill Green then gives Green.
        /// </summary>
        Dictionary<string, string> ReadAttributeNamesAndValues(XElement currentElement, XElement parentElement, IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var customizeElementDictionary = new Dictionary<string, string>();
            Dictionary<string, string> styleDictionary;
            //Customize elements with element attributes
            CustomizeWithAttributes(currentElement, parentElement, customizeElementDictionary, out styleDictionary);
            //Customize elements with style resources
            CustomizeWithStyleResource(customizeElementDictionary, styleDictionary);
            //Customize elements with customize XamlContentCustomizeProperties(="Information")
            CustomizeWithXamlContentCustomizeProperties(currentElement, customizeElementDictionary, xamlContentCustomizeProperties);
            return customizeElementDictionary;
        }

        /// <summary>
        /// Copies the root element's Width and Height onto the control; it needs XamlContent to be
        /// non-null, and a missing attribute leaves that dimension unchanged.
        /// </summary>
        public void SetBaseProperties()
        {
            var widthAttribute = XamlContent.Attribute(XName.Get("Width"));
            if (widthAttribute != null)
            {
                Width = XamlRendererConverters.ConvertStringInDouble(widthAttribute.Value);
            }
            var heightAttribute = XamlContent.Attribute(XName.Get("Height"));
            if (heightAttribute != null)
            {
                Height = XamlRendererConverters.ConvertStringInDouble(heightAttribute.Value);
            }
        }

        /// <summary>
        /// Applies XamlContentScaleFactor as a uniform LayoutTransform after drawing.
        /// </summary>
        void SetScaleTransformation()
        {
            var newScaleTransform = new ScaleTransform(XamlContentScaleFactor, XamlContentScaleFactor);
            // The transform is only replaced when its matrix differs, since assigning a new
            // LayoutTransform on every render would invalidate layout again each time.
            if (LayoutTransform == null || LayoutTransform.Value != newScaleTransform.Value)
            {
                LayoutTransform = newScaleTransform;
            }
        }
	}
}
