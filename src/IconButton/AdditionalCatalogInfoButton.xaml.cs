/*
 * Wraps an inner AdditionalcatalogInfoButton. On click it resolves the commercial and locale
 * services from the service locator and opens the Url value for the current culture. The click
 * handler is attached on Loaded and detached on Unloaded; remove-then-add pairs keep repeated
 * loads from stacking subscriptions.
 */
using System;
using System.Windows;
using Cyravex.Business.SelectionTool.Services;
using Cyravex.ServiceLocation;

namespace Cyravex.Base.Windows.SelectionTool.Controls.IconButton
{
    /// <summary>Interaction logic for AdditionalCatalogInfoButton.xaml</summary>
    public partial class AdditionalCatalogInfoButton
    {
        /// <summary>
        /// Registered as an attached property under the name "Url" with an empty-string default;
        /// the Url wrapper below reads and writes it on this control.
        /// </summary>
        public static readonly DependencyProperty AdditionalInfoDependencyProperty =
            DependencyProperty.RegisterAttached("Url", typeof(string), typeof(AdditionalCatalogInfoButton), new PropertyMetadata(string.Empty));

        public AdditionalCatalogInfoButton()
        {
            InitializeComponent();
            Loaded += OnButtonLoaded;
            Unloaded += OnButtonUnloaded;
        }

        public string Url
        {
            get => (string)GetValue(AdditionalInfoDependencyProperty);
            set => SetValue(AdditionalInfoDependencyProperty, value);
        }

        private void OnButtonLoaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnButtonUnloaded;
            Unloaded += OnButtonUnloaded;
            AdditionalcatalogInfoButton.Click -= OnIconButtonClick;
            AdditionalcatalogInfoButton.Click += OnIconButtonClick;
        }

        private void OnButtonUnloaded(object sender, RoutedEventArgs e)
        {
            // Acts only when the sender is an AdditionalCatalogInfoButton, since it removes the
            // unload handler from that sender.
            if (!(sender is AdditionalCatalogInfoButton infoButton))
            {
                return;
            }

            infoButton.Unloaded -= OnButtonUnloaded;
            AdditionalcatalogInfoButton.Click -= OnIconButtonClick;
        }

        /// <summary>
        /// The checks run in order: the commercial service, then the locale component, then Url.
        /// The first one that fails throws, before any URL is opened.
        /// </summary>
        private void OnIconButtonClick(object sender, RoutedEventArgs e)
        {
            var commercialService = ServiceLocator.Current.TryGetInstance<ICommercialService>();

            if (commercialService == null)
            {
                throw new Exception("Could not load instance of ICommercialService");
            }

            var localeAppComponent = ServiceLocator.Current.TryGetInstance<Base.Locale.ILocaleAppComponent>();
            if (localeAppComponent == null)
            {
                throw new Exception("Could not load instance of ILocaleAppComponent");
            }

            if (string.IsNullOrEmpty(Url))
            {
                throw new Exception($"property '{nameof(Url)}' is null or empty");
            }

            commercialService.OpenAdditionalInfoUrl(Url, localeAppComponent.CurrentCulture);
            // Marked handled so the click does not bubble further after the URL was opened.
            e.Handled = true;
        }
    }
}
