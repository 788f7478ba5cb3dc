// Stand-in for the maker's WPF helper extensions.
using System;
using System.Windows;
using System.Windows.Media;

namespace Cyravex.Windows
{
    public static class UiElementExtensions
    {
        /// <summary>Runs the action whenever the routed event reaches the element.</summary>
        public static void RegistControlEvent(this UIElement element, RoutedEvent routedEvent, Action action, bool handledEventsToo)
        {
            element.AddHandler(routedEvent, new RoutedEventHandler((sender, args) => action()), handledEventsToo);
        }

        /// <summary>The nearest ancestor of type T in the visual tree, or null.</summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
