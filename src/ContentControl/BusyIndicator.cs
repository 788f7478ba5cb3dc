/*
 * A content control whose IsBusy flag raises a bubbling IsBusyChanged routed event on every
 * change. Nested controls, such as DotCircleIndicator, listen for that event to start or stop
 * their animation. When the control becomes hidden, a true IsBusy is forced to false through
 * SetCurrentValue; when it becomes visible again, IsBusy is re-evaluated from its sources. Static
 * Get/Set accessors let the same properties be read or written on any DependencyObject.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Cyravex.Base.Windows.SelectionTool.Controls.ContentControl
{
    public class BusyIndicator : System.Windows.Controls.ContentControl
    {
        /// <summary>
        /// Defaults to true. The code here only exposes it through the CLR wrapper and the static
        /// accessors and never reads it.
        /// </summary>
        public static readonly DependencyProperty IsBusyIndicatorEnabledProperty =
            DependencyProperty.Register(nameof(IsBusyIndicatorEnabled), typeof(bool), typeof(BusyIndicator), new PropertyMetadata(true));

        /// <summary>
        /// Defaults to false. Every change of the effective value goes through
        /// OnIsBusyPropertyChanged, which turns it into an IsBusyChanged event.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false, OnIsBusyPropertyChanged));

        public static readonly DependencyProperty IndicatorStyleProperty =
            DependencyProperty.Register("IndicatorStyle", typeof(Style),
                typeof(BusyIndicator), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Because the event bubbles, it starts at the indicator and then travels up through its
        /// ancestors. Handlers registered on the indicator itself therefore receive it first.
        /// </summary>
        public static readonly RoutedEvent IsBusyChangedEvent =
            EventManager.RegisterRoutedEvent("IsBusyChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BusyIndicator));

        public event RoutedEventHandler IsBusyChanged
        {
            add => AddHandler(IsBusyChangedEvent, value);
            remove => RemoveHandler(IsBusyChangedEvent, value);
        }

        /// <summary>
        /// Points the default style key at this type, so the theme style keyed by BusyIndicator
        /// supplies the template.
        /// </summary>
        static BusyIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BusyIndicator),
                new FrameworkPropertyMetadata(typeof(BusyIndicator)));
        }

        public BusyIndicator()
        {
            IsVisibleChanged += OnIsVisibleChanged;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // SetCurrentValue changes the effective value without replacing a binding or local
            // value with a new local value. The busy flag is switched off while hidden, but
            // whatever drives IsBusy stays attached.
            if (!IsVisible)
            {
                if (IsBusy)
                {
                    SetCurrentValue(IsBusyProperty, false);
                }
            }
            else
            {
                // Asks WPF to compute IsBusy again from its sources, so a binding that still says
                // busy takes effect once the control is visible.
                InvalidateProperty(IsBusyProperty);
            }
        }

        public Style IndicatorStyle
        {
            get => (Style)GetValue(IndicatorStyleProperty);
            set => SetValue(IndicatorStyleProperty, value);
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        [Bindable(true)]
        public bool IsBusyIndicatorEnabled
        {
            get => (bool)GetValue(IsBusyIndicatorEnabledProperty);
            set => SetValue(IsBusyIndicatorEnabledProperty, value);
        }

        /// <summary>
        /// Throws ArgumentNullException for a null element. It reads the value from any
        /// DependencyObject, not only a BusyIndicator.
        /// </summary>
        public static bool GetIsBusy(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (bool)element.GetValue(IsBusyProperty);
        }

        public static bool GetIsBusyIndicatorEnabled(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (bool)element.GetValue(IsBusyIndicatorEnabledProperty);
        }

        /// <summary>
        /// Raises the event only when the changed object is a BusyIndicator. Setting IsBusy on
        /// another element through SetIsBusy stores the value but fires no event.
        /// </summary>
        private static void OnIsBusyPropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs args)
        {
            if (depObject is BusyIndicator indicator)
            {
                indicator.RaiseIsBusyChangedEvent();
            }
        }

        private void RaiseIsBusyChangedEvent()
        {
            var newEventArgs = new RoutedEventArgs(IsBusyChangedEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Throws ArgumentNullException for a null element.
        /// </summary>
        public static void SetIsBusy(DependencyObject element, bool isBusy)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(IsBusyProperty, isBusy);
        }

        public static void SetIsBusyIndicatorEnabled(DependencyObject element, bool isBusyIndicatorEnabled)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(IsBusyIndicatorEnabledProperty, isBusyIndicatorEnabled);
        }
    }
}
