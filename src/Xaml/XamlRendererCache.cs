using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml
{
    public static class XamlRendererCache
    {
        [System.ThreadStatic]
        private static Dictionary<int, IEnumerable<IDrawObject>> _xamlCache;

        private static Dictionary<int, IEnumerable<IDrawObject>> GetCache()
        {
            return (_xamlCache = _xamlCache ?? new Dictionary<int, IEnumerable<IDrawObject>>());
        }

        internal static void AddToCache(IEnumerable<IDrawObject> drawActions, XElement xamlContent,
            IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var hash = 0;
            if (xamlContentCustomizeProperties != null)
            {
                hash =
                    xamlContentCustomizeProperties.Aggregate(0,
                        (current, xamlRendererCustomizeProperty) =>
                            current ^ xamlRendererCustomizeProperty.GetHashCode());
            }
            var xamlHash = xamlContent.ToString().GetHashCode() ^ hash;
            GetCache().Add(xamlHash, drawActions);
        }

        public static void ClearCache()
        {
            GetCache().Clear();
        }

        internal static IEnumerable<IDrawObject> GetFromCache(XElement xamlContent,
            IEnumerable<XamlRendererCustomizeProperty> xamlContentCustomizeProperties)
        {
            var hash = 0;
            if (xamlContentCustomizeProperties != null)
            {
                hash =
                    xamlContentCustomizeProperties.Aggregate(0,
                        (current, xamlRendererCustomizeProperty) =>
                            current ^ xamlRendererCustomizeProperty.GetHashCode());
            }
            var xamlHash = xamlContent.ToString().GetHashCode() ^ hash;
            if (GetCache().ContainsKey(xamlHash))
            {
                return GetCache()[xamlHash];
            }
            return null;
        }
    }
}
