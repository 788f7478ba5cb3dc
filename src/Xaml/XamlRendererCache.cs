/*
 * Caches the draw objects produced for a XAML element so that a later render with the same content
 * and properties can reuse them. The key is the element's serialized XML followed by a string
 * built from its customize properties. The store is per thread: each thread gets its own
 * dictionary on first use, and ClearCache empties only the calling thread's dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml
{
    public static class XamlRendererCache
    {
        /// <summary>
        /// Each thread sees its own copy of this field, starting as null, which is why every access
        /// goes through GetCache instead of a field initializer.
        /// </summary>
        [System.ThreadStatic]
        private static Dictionary<string, IEnumerable<IDrawObject>> _xamlCache;

        private static Dictionary<string, IEnumerable<IDrawObject>> GetCache()
        {
            return (_xamlCache = _xamlCache ?? new Dictionary<string, IEnumerable<IDrawObject>>());
        }

        internal static void AddToCache(IEnumerable<IDrawObject> drawActions, XElement xamlContent,
            IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var propertiesKey = string.Empty;
            // A null property list and an empty one both give an empty suffix, so both map to the
            // same cache entry.
            if (xamlContentCustomizeProperties != null)
            {
                // Each property adds its Attribute, PropertyName and PropertyValue, each preceded
                // by a NUL character, so neighbouring values cannot run together. The order of the
                // properties changes the key, so the same properties in another order form a
                // different entry.
                propertiesKey =
                    xamlContentCustomizeProperties.Aggregate(string.Empty,
                        (current, xamlRendererCustomizeProperty) =>
                            current + "\0" + xamlRendererCustomizeProperty.Attribute + "\0" + xamlRendererCustomizeProperty.PropertyName + "\0" + xamlRendererCustomizeProperty.PropertyValue);
            }
            var cacheKey = xamlContent.ToString() + propertiesKey;
            // Dictionary.Add throws on an existing key, so adding the same content and properties
            // twice fails; a lookup is expected before adding.
            GetCache().Add(cacheKey, drawActions);
        }

        public static void ClearCache()
        {
            GetCache().Clear();
        }

        internal static IEnumerable<IDrawObject> GetFromCache(XElement xamlContent,
            IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var propertiesKey = string.Empty;
            if (xamlContentCustomizeProperties != null)
            {
                // This key must be built exactly as in AddToCache, otherwise stored entries are
                // never found.
                propertiesKey =
                    xamlContentCustomizeProperties.Aggregate(string.Empty,
                        (current, xamlRendererCustomizeProperty) =>
                            current + "\0" + xamlRendererCustomizeProperty.Attribute + "\0" + xamlRendererCustomizeProperty.PropertyName + "\0" + xamlRendererCustomizeProperty.PropertyValue);
            }
            var cacheKey = xamlContent.ToString() + propertiesKey;
            if (GetCache().ContainsKey(cacheKey))
            {
                return GetCache()[cacheKey];
            }
            // Null signals a cache miss.
            return null;
        }
    }
}
