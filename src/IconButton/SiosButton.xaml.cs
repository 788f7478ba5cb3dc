/*
 * Wraps an inner SiosIconButton. On click it resolves the commercial and locale services from the
 * service locator and opens a support search for SiosObjectId in the current culture. As in the
 * other icon buttons, the click handler is attached on Loaded and removed on Unloaded with
 * remove-then-add pairs, so reloading does not add a second subscription.
 */
using System;
using System.Windows;
using Cyravex.Base.Locale;
using Cyravex.Business.SelectionTool.Services;
using Cyravex.ServiceLocation;

namespace Cyravex.Base.Windows.SelectionTool.Controls.IconButton
{
    public partial class SiosButton
    {
        /// <summary>
        /// Attached property with an empty-string default, so a click throws until an id is set.
        /// </summary>
        public static readonly DependencyProperty SiosObjectIdProperty =
            DependencyProperty.RegisterAttached("SiosObjectId", typeof(string), typeof(SiosButton), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to "Button.SIOS"; the code here never reads it.
        /// </summary>
        public static readonly DependencyProperty SiosTextIdProperty =
            DependencyProperty.RegisterAttached("SiosTextId", typeof(string), typeof(SiosButton), new PropertyMetadata("Button.SIOS"));

        public SiosButton()
        {
            InitializeComponent();
            Loaded += OnSiosButtonLoaded;
            Unloaded += OnSiosButtonUnloaded;
        }

        public string SiosObjectId
        {
            get => (string)GetValue(SiosObjectIdProperty);
            set => SetValue(SiosObjectIdProperty, value);
        }

        public string SiosTextId
        {
            get => (string)GetValue(SiosTextIdProperty);
            set => SetValue(SiosTextIdProperty, value);
        }

        /// <summary>
        /// Fails fast in a fixed order: a missing ICommercialService, then a missing
        /// ILocaleAppComponent, then an empty SiosObjectId each throw before the search is opened.
        /// </summary>
        private void OnIconButtonClick(object sender, RoutedEventArgs e)
        {
            var commercialService = ServiceLocator.Current.TryGetInstance<ICommercialService>();

            if (commercialService == null)
            {
                throw new Exception("Could not load instance of ICommercialService");
            }

            var localeAppComponent = ServiceLocator.Current.TryGetInstance<ILocaleAppComponent>();
            if (localeAppComponent == null)
            {
                throw new Exception("Could not load instance of ILocaleAppComponent");
            }

            if (string.IsNullOrEmpty(SiosObjectId))
            {
                throw new Exception($"property '{nameof(SiosObjectId)}' is null or empty");
            }

            commercialService.OpenSupportSearchUrl(SiosObjectId, localeAppComponent.CurrentCulture);
            // Marked handled so the click stops here once the search was opened.
            e.Handled = true;
        }

        private void OnSiosButtonLoaded(object sender, RoutedEventArgs e)
        {
            // The unload handler detaches itself, so each load must attach it again; the removal
            // beforehand prevents a duplicate.
            Unloaded -= OnSiosButtonUnloaded;
            Unloaded += OnSiosButtonUnloaded;
            SiosIconButton.Click -= OnIconButtonClick;
            SiosIconButton.Click += OnIconButtonClick;
        }

        private void OnSiosButtonUnloaded(object sender, RoutedEventArgs e)
        {
            // Only a SiosButton sender is handled, because the handler is removed from that
            // sender's Unloaded event.
            if (!(sender is SiosButton siosButton))
            {
                return;
            }

            siosButton.Unloaded -= OnSiosButtonUnloaded;
            SiosIconButton.Click -= OnIconButtonClick;
        }
    }
}
