// Stand-in for the maker's converter of context-menu entries into WPF menu items.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using Cyravex.Windows.Controls.ContextMenu;

namespace Cyravex.Windows.Converters
{
    public class MenuItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var items = value as IEnumerable<ContextMenuItem> ?? Enumerable.Empty<ContextMenuItem>();
            return items.Select(item => (object)new MenuItem { Header = item.Header, Command = item.Command }).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
