/*
 * Fills ServiceLocator.Current with the services the selection tool library resolves, backed by a
 * product catalogue and a text table with example data. The registrations come ahead of
 * base.OnStartup. ExampleModel's constructor resolves IConfiguration, so it must not be built
 * before them. Registering a type again replaces its earlier instance.
 */
using System.Globalization;
using System.Windows;
using Cyravex.Base.Locale;
using Cyravex.Base.Services;
using Cyravex.Base.Text;
using Cyravex.Business.Configuration;
using Cyravex.Business.SelectionTool.Services;
using Cyravex.ServiceLocation;
using Cyravex.Shared.Units;

namespace Cyravex.Base.Windows.SelectionTool.Example
{
    /// <summary>Hands the library the services it resolves, filled with data made up for the example.</summary>
    public partial class App
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // ProductCatalog keys each text by kind, culture name and id, so these texts are found
            // only under en-US, the culture that the locale component at 30 hands out.
            var culture = new CultureInfo("en-US");
            var catalog = new ProductCatalog();
            catalog.AddText(ExampleModel.ArticleId, culture, ProductTextKind.Article, "Compact controller, 14 inputs, 10 outputs");
            catalog.AddProperty(ExampleModel.ArticleId, "DeviceFamilyText", new ValueWithUnit("CX-100", null));
            catalog.AddText("CX-100", culture, ProductTextKind.IdText, "CX-100 controller family");
            var texts = new TextTable();
            texts.Add("WlanDistanceCalculator.Units.Meter", " m");

            var locator = ServiceLocator.Current;
            locator.Register<IProductService>(catalog);
            locator.Register<ITextAppComponent>(texts);
            locator.Register<ILocaleAppComponent>(new LocaleAppComponent { CurrentCulture = culture });
            locator.Register<ICommercialService>(new CommercialService());
            locator.Register<IBreakingNewsService>(new BreakingNewsService());
            locator.Register<IConfiguration>(new AppSettingsConfiguration());
            base.OnStartup(e);
        }
    }
}
