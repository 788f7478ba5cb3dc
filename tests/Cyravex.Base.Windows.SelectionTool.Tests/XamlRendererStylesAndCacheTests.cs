using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Cyravex.Base.Windows.SelectionTool.Controls.Xaml;
using Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes;
using Cyravex.Business.Configuration;
using Cyravex.ServiceLocation;
using Xunit;

namespace Cyravex.Base.Windows.SelectionTool.Tests
{
    public class XamlRendererStylesAndCacheTests
    {
        private class Configuration : IConfiguration
        {
            public string DataFolderPath => "Data";
        }

        public XamlRendererStylesAndCacheTests()
        {
            ServiceLocator.Current.Register<IConfiguration>(new Configuration());
        }

        [Fact]
        public void AStyleIsFoundByNameInAnAddedResourceDictionary()
        {
            var styles = XamlRendererStyles.GetInstance();

            styles.AddElementToResourceDictionary("RendererStyles.xaml");

            Assert.Equal(new Dictionary<string, string> { ["Stroke"] = "Red", ["StrokeThickness"] = "2" }, styles.GetStyleByStyleName("RedFrame"));
            Assert.Null(styles.GetStyleByStyleName("Missing"));
        }

        [Fact]
        public void AResourceDictionaryThatCannotBeFoundThrows()
        {
            Assert.Throws<FileNotFoundException>(() => XamlRendererStyles.GetInstance().AddElementToResourceDictionary("Nowhere.xaml"));
        }

        [Fact]
        public void TheCacheFindsAnEntryForTheSameContentAndCustomizePropertiesOnly()
        {
            var drawing = XElement.Parse("<Canvas Width='10'><Rectangle Name='cache-test'/></Canvas>");
            var drawObjects = new List<IDrawObject>();
            XamlRendererCache.AddToCache(drawObjects, drawing, new[] { new XamlRendererCustomizeProperty("Fill", "cache-test", "Red") });

            Assert.Same(drawObjects, XamlRendererCache.GetFromCache(XElement.Parse(drawing.ToString()), new[] { new XamlRendererCustomizeProperty("Fill", "cache-test", "Red") }));
            Assert.Null(XamlRendererCache.GetFromCache(drawing, new[] { new XamlRendererCustomizeProperty("Fill", "cache-test", "Blue") }));
            Assert.Null(XamlRendererCache.GetFromCache(drawing, null));
        }
    }
}
