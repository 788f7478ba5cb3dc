/*
 * A TextBox that pushes its Text binding to the source after a pause in typing, on Return, on a
 * click on the glass icon, or on clearing. OnApplyTemplate needs three named template parts and
 * throws if one is missing; until it has run, _clearButton is null and OnTextChanged skips the
 * timer and clear-button logic. Every push goes through TriggerTimeDelay, so nothing is pushed
 * unless the Text binding is active, has a data item, and does not already update on
 * PropertyChanged.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Cyravex.Windows;
using Cyravex.Windows.Controls.Icons;

namespace Cyravex.Base.Windows.SelectionTool.Controls.TextBox
{
    public class SearchBox : System.Windows.Controls.TextBox
    {
        private const string ClearButton = "SearchBox_Clear";
        private const string SearchBoxText = "SearchBox_Text";
        private const string SearchBoxGlass = "SearchBox_Glass";

        /// <summary>
        /// Delay in milliseconds after the last text change before the source is updated;
        /// registered with a default of 667.
        /// </summary>
        public static readonly DependencyProperty DelayTimeProperty;
        public static readonly DependencyProperty ShowClearProperty;
        public static readonly DependencyProperty WatermarkProperty;

        /// <summary>
        /// Holds at most one pending one-shot timer; each text change replaces it.
        /// </summary>
        private Timer _delayTimer;
        private Cyravex.Windows.Controls.Button.IconButton _clearButton;
        private System.Windows.Controls.TextBox _searchBoxText;

        static SearchBox()
        {
            DelayTimeProperty = DependencyProperty.Register("DelayTime",
                typeof(int),
                typeof(SearchBox),
                new UIPropertyMetadata(667));

            ShowClearProperty = DependencyProperty.RegisterAttached("ShowClear", typeof(bool),
                typeof(SearchBox), new PropertyMetadata(true));

            WatermarkProperty = DependencyProperty.RegisterAttached("Watermark", typeof(string),
                typeof(SearchBox), new PropertyMetadata(string.Empty));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchBox),
                new FrameworkPropertyMetadata(typeof(SearchBox)));
        }

        public int DelayTime
        {
            get => (int)GetValue(DelayTimeProperty);
            set => SetValue(DelayTimeProperty, value);
        }

        public bool ShowClear
        {
            get => (bool)GetValue(ShowClearProperty);
            set => SetValue(ShowClearProperty, value);
        }

        public string Watermark
        {
            get => (string)GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        /// <summary>
        /// Typed template-part lookup. It throws with the part's name when the part is missing or
        /// of another type, rather than returning null.
        /// </summary>
        private T GetTemplateChild<T>(string childName)
            where T : FrameworkElement
        {
            if (GetTemplateChild(childName) is T child)
            {
                return child;
            }

            throw new Exception($"The template of {nameof(SearchBox)} need a {typeof(T)} with name '{childName}'.");
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The clear button is stored because OnTextChanged toggles its visibility; the glass
            // icon only needs its click handler.
            _clearButton = GetTemplateChild<Cyravex.Windows.Controls.Button.IconButton>(ClearButton);

            _clearButton.RegistControlEvent(ButtonBase.ClickEvent, OnClearButtonClick, true);

            var glass = GetTemplateChild<SvgIcon>(SearchBoxGlass);
            glass.RegistControlEvent(MouseLeftButtonUpEvent, OnSearchBoxGlassClick, true);

            _searchBoxText = GetTemplateChild<System.Windows.Controls.TextBox>(SearchBoxText);
        }

        private void OnClearButtonClick()
        {
            if (_searchBoxText == null)
            {
                return;
            }

            // Clears the inner template text box, not this control directly.
            _searchBoxText.Clear();

            // With any DelayTime other than int.MaxValue the method returns here, so this path
            // does not push the cleared text itself.
            if (DelayTime != int.MaxValue) //due to issue WSB-38353 an we have to update source deselected if old text was updated already by delaytimer
            {
                return;
            }

            UpdateTextBinding();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // In multi-line mode Return inserts a line break, so only single-line boxes treat it
            // as a search trigger; the base handler still runs in both cases.
            if (!AcceptsReturn)
            {
                if (e.Key == Key.Return)
                {
                    UpdateTextBinding();
                }
            }

            base.OnKeyDown(e);
        }

        private void OnSearchBoxGlassClick()
        {
            // Also covers a missing inner text box, because the null-conditional operator yields
            // null there.
            if (string.IsNullOrEmpty(_searchBoxText?.Text))
            {
                return;
            }

            UpdateTextBinding();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (_clearButton == null)
            {
                base.OnTextChanged(e);
                return; //not initialized
            }

            var textBinding = GetBindingExpression(TextProperty);

            if (TriggerTimeDelay(textBinding))
            {
                // Disposing the previous timer on each keystroke debounces typing. If "a", "b" and
                // "c" are typed less than 667 ms apart, only one push happens, 667 ms after "c".
                _delayTimer?.Dispose();

                // The timer is kept in a local variable so the callback disposes the very timer
                // that fired.
                Timer timer = null;
                // A period of Timeout.Infinite makes the timer fire once, after DelayTime
                // milliseconds, on a thread-pool thread.
                timer = _delayTimer = new Timer(state =>
                {
                    OnUpdateTextAsSource();

                    timer?.Dispose();
                    return;

                    void OnUpdateTextAsSource()
                    {
                        // Checks the binding again when the timer fires, because it may have
                        // become inactive or lost its data item during the delay.
                        if (!TriggerTimeDelay(textBinding))
                        {
                            return;
                        }

                        // UpdateSource has to run on the UI thread; Invoke blocks the pool thread
                        // until the dispatcher has run it.
                        Dispatcher.Invoke(() =>
                        {
                            textBinding?.UpdateSource();
                        });
                    }
                }, null, DelayTime, Timeout.Infinite);
            }

            base.OnTextChanged(e);

            // With ShowClear false, the clear button's visibility is left as the template sets it.
            if (!ShowClear)
            {
                return;
            }

            _clearButton.Visibility = string.IsNullOrEmpty(Text) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>DelayTime is defined, trigger delayTimer and searchbox binding updatetrigger is not from propertychanged</summary>
        private bool TriggerTimeDelay(BindingExpression binding)
        {
            // PropertyChanged bindings are excluded because WPF already writes them back on every
            // keystroke.
            return binding?.DataItem != null
                   && binding.Status == BindingStatus.Active
                   && binding.ParentBinding != null
                   && binding.ParentBinding.UpdateSourceTrigger != UpdateSourceTrigger.PropertyChanged;
        }

        /// <summary>
        /// Immediate push used by Return, the glass click and clearing, under the same binding
        /// conditions as the timer.
        /// </summary>
        private void UpdateTextBinding()
        {
            var binding = GetBindingExpression(TextProperty);
            if (TriggerTimeDelay(binding))
            {
                binding?.UpdateSource();
            }
        }
    }
}
