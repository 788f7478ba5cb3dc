// Stand-in for the maker's service contracts that the control library resolves.
using System.Globalization;
using Cyravex.Shared.Units;

namespace Cyravex.Business.SelectionTool.Services
{
    public interface IProductService
    {
        string GetTextShort(string productId, CultureInfo culture);

        string GetTopic(string productId, CultureInfo culture);

        string GetDescription(string productId, CultureInfo culture, string fallback);

        string GetText(string productId, CultureInfo culture);

        string GetIdText(string id, CultureInfo culture);

        string GetTechnicalText(string productId, CultureInfo culture);

        string GetArticleText(string articleId, CultureInfo culture);

        ValueWithUnit GetArticlePropertyValue(string articleId, string propertyName);

        ValueWithUnit GetPropertyValueById(string id, string propertyName);
    }

    public interface ICommercialService
    {
        void OpenAdditionalInfoUrl(string url, CultureInfo culture);

        void OpenSupportSearchUrl(string objectId, CultureInfo culture);
    }
}

namespace Cyravex.Business.Configuration
{
    public interface IConfiguration
    {
        string DataFolderPath { get; }
    }
}

namespace Cyravex.Base.Locale
{
    public interface ILocaleAppComponent
    {
        CultureInfo CurrentCulture { get; }
    }
}

namespace Cyravex.Base.Text
{
    public interface ITextAppComponent
    {
        string GetText(string key);
    }
}

namespace Cyravex.Base.Services
{
    public interface IBreakingNewsService
    {
        void SetHideStatus(bool status);
    }
}
