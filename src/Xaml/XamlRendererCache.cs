using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml
{
    public static class XamlRendererCache
    {
        [System.ThreadStatic]
        private static Dictionary<string, IEnumerable<IDrawObject>> _xamlCache;

        private static Dictionary<string, IEnumerable<IDrawObject>> GetCache()
        {
            return (_xamlCache = _xamlCache ?? new Dictionary<string, IEnumerable<IDrawObject>>());
        }

        internal static void AddToCache(IEnumerable<IDrawObject> drawActions, XElement xamlContent,
            IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var hash = string.Empty;
            if (xamlContentCustomizeProperties != null)
            {
                hash =
                    xamlContentCustomizeProperties.Aggregate(string.Empty,
                        (current, xamlRendererCustomizeProperty) =>
                            current + "\0" + xamlRendererCustomizeProperty.Attribute + "\0" + xamlRendererCustomizeProperty.PropertyName + "\0" + xamlRendererCustomizeProperty.PropertyValue);
            }
            var xamlHash = xamlContent.ToString() + hash;
            GetCache().Add(xamlHash, drawActions);
        }

        public static void ClearCache()
        {
            GetCache().Clear();
        }

        internal static IEnumerable<IDrawObject> GetFromCache(XElement xamlContent,
            IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var hash = string.Empty;
            if (xamlContentCustomizeProperties != null)
            {
                hash =
                    xamlContentCustomizeProperties.Aggregate(string.Empty,
                        (current, xamlRendererCustomizeProperty) =>
                            current + "\0" + xamlRendererCustomizeProperty.Attribute + "\0" + xamlRendererCustomizeProperty.PropertyName + "\0" + xamlRendererCustomizeProperty.PropertyValue);
            }
            var xamlHash = xamlContent.ToString() + hash;
            if (GetCache().ContainsKey(xamlHash))
            {
                return GetCache()[xamlHash];
            }
            return null;
        }
    }
}
