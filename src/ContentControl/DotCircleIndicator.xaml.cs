/*
 * Arranges the Ellipse children from the XAML on a circle and loops the run storyboard while an
 * enclosing BusyIndicator is busy. On Loaded it lays out the dots, finds the BusyIndicator
 * ancestor, subscribes to its IsBusyChanged event and syncs with its current state. While busy,
 * the storyboard's Completed handler starts it again, so it runs endlessly. When the indicator is
 * no longer busy, or on Unloaded, that handler is removed and the storyboard is stopped.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Cyravex.Windows;
using Math = System.Math;

namespace Cyravex.Base.Windows.SelectionTool.Controls.ContentControl
{
    /// <summary>Interaction logic for DotCircleIndicator.xaml</summary>
    public partial class DotCircleIndicator
    {
        /// <summary>
        /// Resource key of the storyboard; OnIsBusyChanged throws if no Storyboard is found under
        /// it.
        /// </summary>
        public const string RunDotCircleIndicator = "Storyboard_DotCircleIndicator_Run";
        /// <summary>
        /// Resource key of a RadialGradientBrush; if the resource is absent or of another type, the
        /// dot fills are left as they are.
        /// </summary>
        public const string DotColor = "DotColor";

        /// <summary>Viewable circle count depends on storyboard "Storyboard_DotCircleIndicator_Run"</summary>
        private const int VisibleDotCount = 4;

        /// <summary>
        /// Fetched lazily on the first busy change and set back to null on Unloaded, so a later
        /// load looks it up again.
        /// </summary>
        private Storyboard _indicatorRunStoryBoard;

        public DotCircleIndicator()
        {
            InitializeComponent();

            Loaded += OnDotCircleIndicatorLoaded;
            Unloaded += OnDotCircleIndicatorUnloaded;
        }

        private void DefineDotCircles()
        {
            var dotCircles = Children.OfType<Ellipse>().ToList();
            // Integer degrees between dots, based on all Ellipse children; with 8 ellipses this is
            // 45. The loop below positions only the first four, so at least four Ellipse children
            // are required.
            var angle = 360 / dotCircles.Count;
            var radius = Height / 2;
            for (var index = 0; index < VisibleDotCount; index++)
            {
                var ellipse = dotCircles[index];
                // The -90 shift starts the first dot at the top. For index 0 the angle is -90
                // degrees, so cos is 0 and sin is -1, giving x = radius and y = 0, which is the
                // top centre of the Height-sized square.
                var angleInRadians = Math.PI / 180 * (angle * index - 90);
                var x = (radius * Math.Cos(angleInRadians)) + radius;
                // Subtracting half the width and height puts the ellipse's centre, not its corner,
                // on the computed circle point.
                ellipse.SetValue(System.Windows.Controls.Canvas.LeftProperty, x - ellipse.Width / 2);
                var y = radius * Math.Sin(angleInRadians) + radius;
                ellipse.SetValue(System.Windows.Controls.Canvas.TopProperty, y - ellipse.Height / 2);

                ellipse.Visibility = Visibility.Visible;

                var dotColor = Resources[DotColor] as RadialGradientBrush;
                if (dotColor != null)
                {
                    // Over the four passes the opacity goes 1, 0.75, 0.5, 0.25.
                    dotColor.Opacity = 1 - (0.25d * index);
                    ellipse.Fill = dotColor;
                }
            }
        }

        private void OnDotCircleIndicatorLoaded(object sender, RoutedEventArgs args)
        {
            // The unload handler removes itself, so it is reattached on every load; removing it
            // first keeps it from being attached twice.
            Unloaded -= OnDotCircleIndicatorUnloaded;
            Unloaded += OnDotCircleIndicatorUnloaded;
            DefineDotCircles();
            RegistBusyIndicatorActions();
        }

        private void OnDotCircleIndicatorUnloaded(object sender, RoutedEventArgs args)
        {
            Unloaded -= OnDotCircleIndicatorUnloaded;

            // The storyboard is null if it never ran, for example when no BusyIndicator ancestor
            // exists.
            if (_indicatorRunStoryBoard != null)
            {
                _indicatorRunStoryBoard.Completed -= OnRestartStoryBoard;
                _indicatorRunStoryBoard.Stop(this);
                _indicatorRunStoryBoard = null;
            }
        }

        private void OnIsBusyChanged(BusyIndicator busyIndicator)
        {
            if (busyIndicator == null)
            {
                return;
            }

            if (_indicatorRunStoryBoard == null)
            {
                _indicatorRunStoryBoard = this.FindResource(RunDotCircleIndicator) as Storyboard;
                if (_indicatorRunStoryBoard == null)
                {
                    throw new Exception($"No storyboard with name '{RunDotCircleIndicator}' found at {nameof(DotCircleIndicator)}");
                }
            }

            if (busyIndicator.IsBusy)
            {
                // Removing the handler before adding it keeps exactly one restart subscription
                // when IsBusy is reported true repeatedly.
                _indicatorRunStoryBoard.Completed -= OnRestartStoryBoard;
                _indicatorRunStoryBoard.Completed += OnRestartStoryBoard;
                // Starts the first run immediately; later runs are started by the Completed event.
                OnRestartStoryBoard(null, null);
            }
            else
            {
                // Dropping the Completed handler first keeps the stopped storyboard from
                // restarting itself.
                _indicatorRunStoryBoard.Completed -= OnRestartStoryBoard;
                _indicatorRunStoryBoard.Stop(this);
            }
        }

        private void OnRestartStoryBoard(object sender, EventArgs args)
        {
            // The true argument makes the storyboard controllable, which Stop(this) needs in order
            // to halt it later.
            _indicatorRunStoryBoard.Begin(this, true);
        }

        /// <summary>If this Dotcircle is nested in BusyIndicator then regist to BusyIndicator events</summary>
        private void RegistBusyIndicatorActions()
        {
            var busyIndicator = this.TryFindParent<BusyIndicator>();

            // Without a BusyIndicator ancestor the dots are laid out but never animated by this
            // class.
            if (busyIndicator == null)
            {
                return;
            }

            busyIndicator.RegistControlEvent(BusyIndicator.IsBusyChangedEvent, () => OnIsBusyChanged(busyIndicator), true);
            // Syncs once right away, because an IsBusy value set before loading raised no event
            // this control could have heard.
            OnIsBusyChanged(busyIndicator);
        }
    }
}
