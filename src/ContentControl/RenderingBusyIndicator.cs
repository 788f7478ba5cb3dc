/*
 * Shows a busy state whenever the Content of a watched ContentControl changes, and hides it once
 * the dispatcher has gone idle and an extra delay has passed. Setting TargetControl moves a
 * value-changed listener on Content from the old control to the new one. Each change sets IsBusy,
 * stops the timer and queues work at ContextIdle priority. That work either clears IsBusy at once
 * when the delay is zero, or starts the one shared timer, whose Tick clears it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Cyravex.Base.Windows.SelectionTool.Controls.ContentControl
{
    public class RenderingBusyIndicator : BusyIndicator
    {
        public static readonly DependencyProperty TargetControlProperty;
        public static readonly DependencyProperty BusyDelayProperty;
        /// <summary>
        /// The default delay after idle is 0.2 seconds.
        /// </summary>
        private const double DefaultBusyDelaySeconds = 0.2;
        /// <summary>
        /// One timer is reused for every content change, and its Tick handler is attached once in
        /// the constructor.
        /// </summary>
        private readonly DispatcherTimer _busyDelay = new DispatcherTimer();

        static RenderingBusyIndicator()
        {
            TargetControlProperty = DependencyProperty.Register("TargetControl", typeof (System.Windows.Controls.ContentControl), typeof (RenderingBusyIndicator), new PropertyMetadata(null, OnTargetControlPropertyChanged));
            BusyDelayProperty = DependencyProperty.Register("BusyDelay", typeof (TimeSpan), typeof (BusyIndicator), new PropertyMetadata(TimeSpan.FromSeconds(DefaultBusyDelaySeconds)));
        }

        public RenderingBusyIndicator()
        {
            _busyDelay.Tick += OnBusyDelayElapsed;
        }

        public TimeSpan BusyDelay
        {
            get => (TimeSpan) GetValue(BusyDelayProperty);
            set => SetValue(BusyDelayProperty, value);
        }

        public System.Windows.Controls.ContentControl TargetControl
        {
            get => (System.Windows.Controls.ContentControl) GetValue(TargetControlProperty);
            set => SetValue(TargetControlProperty, value);
        }

        /// <summary>
        /// IsBusy is raised before the sender is checked. The hide step is queued only for a
        /// ContentControl sender.
        /// </summary>
        private void ContentChangedHandler(object sender, EventArgs args)
        {
            var control = sender as System.Windows.Controls.ContentControl;

            IsBusy = true;
            _busyDelay.Stop();

            if (control == null)
            {
                return;
            }

            // Timer starten wenn der aktuelle Dispatcher seine letzten Tasks
            // abgearbeitet hat und der UI-Thread (zumindest was diese Tasks
            // angeht) damit passiv ist. Damit werden alle Requests und
            // Properties des gerade gesetzten Contents verarbeitet und
            // gerendert. Auch hier kann der Content noch nicht gerendert
            // worden sein. Wird ein neuer Content angesetzt, wird mit den
            // dann anfallenden Dispatcher-Tasks der Timer immer wieder
            // gestoppt sodass er nicht zuende runtergezählt werden kann. 
            control.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                // A zero delay hides the indicator as soon as the dispatcher is idle, and the
                // timer is never started.
                if (BusyDelay.Equals(TimeSpan.Zero))
                {
                    IsBusy = false;
                }
                else
                {
                    _busyDelay.Interval = BusyDelay;
                    _busyDelay.Start();
                }
            }));
        }

        private void OnBusyDelayElapsed(object sender, EventArgs args)
        {
            // Ist die Zeit abgelaufen wird der BusyIndicator wieder versteckt.
            // Bis dahin war er gestartet. Also ist das Rendering erfolgt.
            // Der Timer wird also angehalten.
            _busyDelay.Stop();
            IsBusy = false;
        }

        private static void OnTargetControlPropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs args)
        {
            // ContentControl has no public event for Content changes, so the listener is attached
            // through the property descriptor.
            var descriptor = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.ContentControl.ContentProperty, typeof (ContentPresenter));
            var indicator = depObject as RenderingBusyIndicator;

            if (indicator == null)
            {
                return;
            }

            var control = args.OldValue as System.Windows.Controls.ContentControl;

            if (control != null)
            {
                // Detaching from the old control stops it from driving this indicator.
                descriptor.RemoveValueChanged(control, indicator.ContentChangedHandler);
            }

            control = args.NewValue as System.Windows.Controls.ContentControl;

            if (control == null)
            {
                return;
            }

            descriptor.AddValueChanged(control, indicator.ContentChangedHandler);
        }
    }
}
