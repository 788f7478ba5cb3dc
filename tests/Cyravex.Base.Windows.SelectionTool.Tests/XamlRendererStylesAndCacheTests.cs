/*
 * Exercises XamlRendererStyles and XamlRendererCache through delegates bound by reflection. The
 * tests cover style lookup by name after a resource dictionary is added, the exception for a
 * dictionary that cannot be found, and cache hits that need equal drawing content and equal
 * customize properties. xUnit builds a new instance of the class for each test, so the constructor
 * registers IConfiguration and fetches the styles object before every test. The instance delegates
 * are bound to that object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Cyravex.Base.Windows.SelectionTool.Controls.Xaml;
using Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes;
using Cyravex.Business.Configuration;
using Cyravex.ServiceLocation;
using Xunit;

namespace Cyravex.Base.Windows.SelectionTool.Tests
{
    /// <summary>
    /// XamlRendererStyles and the cache's calls are internal. Mono aborts on an InternalsVisibleTo
    /// check against the library, whose ThemeInfo attribute it cannot load without WPF, so these
    /// tests reach them through delegates made by reflection.
    /// </summary>
    public class XamlRendererStylesAndCacheTests
    {
        private class Configuration : IConfiguration
        {
            public string DataFolderPath => "Data";
        }

        /// <summary>
        /// Loads the type by full name with throwOnError set, so a renamed type throws. T must
        /// match the method's signature. Without a target the method is bound as static; with one
        /// it is bound as an instance method on that target.
        /// </summary>
        private static T Internal<T>(string typeName, string methodName, object target = null) where T : Delegate
        {
            var type = typeof(XamlVisitor).Assembly.GetType("Cyravex.Base.Windows.SelectionTool.Controls.Xaml." + typeName, true);
            var method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            return (T)(target == null ? Delegate.CreateDelegate(typeof(T), method) : Delegate.CreateDelegate(typeof(T), target, method));
        }

        /// <summary>
        /// Typed object because the styles type is internal and known here only by name.
        /// </summary>
        private readonly object _styles;
        private readonly Action<string> _addResourceDictionary;

        public XamlRendererStylesAndCacheTests()
        {
            ServiceLocator.Current.Register<IConfiguration>(new Configuration());
            _styles = Internal<Func<object>>("XamlRendererStyles", "GetInstance")();
            _addResourceDictionary = Internal<Action<string>>("XamlRendererStyles", "AddElementToResourceDictionary", _styles);
        }

        [Fact]
        public void AStyleIsFoundByNameInAnAddedResourceDictionary()
        {
            var getStyle = Internal<Func<string, Dictionary<string, string>>>("XamlRendererStyles", "GetStyleByStyleName", _styles);

            _addResourceDictionary("RendererStyles.xaml");

            // An unknown style name must give null, not an empty dictionary.
            Assert.Equal(new Dictionary<string, string> { ["Stroke"] = "Red", ["StrokeThickness"] = "2" }, getStyle("RedFrame"));
            Assert.Null(getStyle("Missing"));
        }

        [Fact]
        public void AResourceDictionaryThatCannotBeFoundThrows()
        {
            Assert.Throws<FileNotFoundException>(() => _addResourceDictionary("Nowhere.xaml"));
        }

        [Fact]
        public void TheCacheFindsAnEntryForTheSameContentAndCustomizePropertiesOnly()
        {
            var addToCache = Internal<Action<IEnumerable<IDrawObject>, XElement, IEnumerable<XamlRendererCustomizeProperty>>>("XamlRendererCache", "AddToCache");
            var getFromCache = Internal<Func<XElement, IEnumerable<XamlRendererCustomizeProperty>, IEnumerable<IDrawObject>>>("XamlRendererCache", "GetFromCache");
            var drawing = XElement.Parse("<Canvas Width='10'><Rectangle Name='cache-test'/></Canvas>");
            var drawObjects = new List<IDrawObject>();
            addToCache(drawObjects, drawing, new[] { new XamlRendererCustomizeProperty("Fill", "cache-test", "Red") });

            // The reparsed copy is a different XElement and the properties are new instances, yet
            // the test expects the very list stored at 802, so matching goes by content and
            // values.
            Assert.Same(drawObjects, getFromCache(XElement.Parse(drawing.ToString()), new[] { new XamlRendererCustomizeProperty("Fill", "cache-test", "Red") }));
            Assert.Null(getFromCache(drawing, new[] { new XamlRendererCustomizeProperty("Fill", "cache-test", "Blue") }));
            Assert.Null(getFromCache(drawing, null));

            var red = new XamlRendererCustomizeProperty("Fill", "cache-test", "Red");
            // Adding the same property twice must not throw, and that entry must not answer a
            // lookup with null properties either.
            addToCache(new List<IDrawObject>(), drawing, new[] { red, red });
            Assert.Null(getFromCache(drawing, null));
        }
    }
}
