// Stand-ins for the maker's application services: texts, locale, commercial links, breaking news
// and configuration. Settings come from the application's appSettings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;

namespace Cyravex.Base.Text
{
    public class TextTable : ITextAppComponent
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public void Add(string key, string text)
        {
            _texts[key] = text;
        }

        /// <summary>The text under the key, or the key itself where none is stored.</summary>
        public string GetText(string key)
        {
            return _texts.TryGetValue(key, out var text) ? text : key;
        }
    }
}

namespace Cyravex.Base.Locale
{
    public class LocaleAppComponent : ILocaleAppComponent
    {
        public CultureInfo CurrentCulture { get; set; } = CultureInfo.CurrentUICulture;
    }
}

namespace Cyravex.Business.SelectionTool.Services
{
    /// <summary>Opens addresses with the system's browser; the support search's base address is the setting SupportSearchAddress.</summary>
    public class CommercialService : ICommercialService
    {
        public void OpenAdditionalInfoUrl(string url, CultureInfo culture)
        {
            Process.Start(url);
        }

        public void OpenSupportSearchUrl(string objectId, CultureInfo culture)
        {
            Process.Start(SupportSearchAddress(objectId, culture));
        }

        private static string SupportSearchAddress(string objectId, CultureInfo culture)
        {
            var baseAddress = ConfigurationManager.AppSettings["SupportSearchAddress"];
            return $"{baseAddress}?q={Uri.EscapeDataString(objectId)}&lang={culture.TwoLetterISOLanguageName}";
        }
    }
}

namespace Cyravex.Base.Services
{
    public class BreakingNewsService : IBreakingNewsService, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>True while the news is shown; the news control's hide button sets it to false.</summary>
        public bool HideStatus { get; private set; } = true;

        public void SetHideStatus(bool status)
        {
            HideStatus = status;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HideStatus)));
        }
    }
}

namespace Cyravex.Business.Configuration
{
    /// <summary>DataFolderPath is the setting of that name.</summary>
    public class AppSettingsConfiguration : IConfiguration
    {
        public string DataFolderPath => ConfigurationManager.AppSettings["DataFolderPath"];
    }
}
