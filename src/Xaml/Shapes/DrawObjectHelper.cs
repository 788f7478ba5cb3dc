/*
 * Adds a renderer hit area to a list unless the list already holds an area with the same bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml.Shapes
{
    internal static class DrawObjectHelper
    {
        public static void AddXamlRendererArea(XamlRendererArea item, IList<XamlRendererArea> areas)
        {
            // A null item is ignored rather than added.
            if (item == null)
            {
                return;
            }
            // Bounds count as equal only when all four differences are below double.Epsilon, which
            // means practically identical values; for example, StartX 10 and 10.0000001 count as
            // different areas. The attached action is not compared, so the area already in the
            // list is kept.
            var exists =
                areas.FirstOrDefault(
                    area =>
                        (Math.Abs(area.StartX - item.StartX) < double.Epsilon &&
                         Math.Abs(area.StartY - item.StartY) < double.Epsilon &&
                         Math.Abs(area.Height - item.Height) < double.Epsilon &&
                         Math.Abs(area.Width - item.Width) < double.Epsilon));
            if (exists != null)
            {
                return;
            }
            areas.Add(item);
        }
    }
}
