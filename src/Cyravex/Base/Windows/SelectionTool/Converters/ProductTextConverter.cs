/*
 * Maps an article id string to a localized display text for WPF bindings, and the converter
 * parameter string picks which lookup is used. Each call gets the current culture and the product
 * service from the global service locator, so both must be registered before a binding converts.
 * Null, empty or non-string values and unknown parameters give an empty string; converting back is
 * not supported.
 */
using System;
using System.Windows.Data;
using Cyravex.Base.Locale;
using Cyravex.Base.Text;
using Cyravex.Business.SelectionTool.Services;
using Cyravex.ServiceLocation;

namespace Cyravex.Base.Windows.SelectionTool.Converters
{
    public class ProductTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (String.IsNullOrEmpty(value as string))
            {
                return String.Empty;
            }

            var serviceLocator = ServiceLocator.Current;
            var currentCulture = serviceLocator.GetInstance<ILocaleAppComponent>().CurrentCulture;           
            // A parameter that is not a string makes this cast throw, while a null parameter falls
            // through to the default case.
            string parameterValue = (string)parameter;
            switch (parameterValue)
            {
                case "ShortText":
                    return serviceLocator.GetInstance<IProductService>().GetTextShort((string)value, currentCulture);
                case "Topic":
                    return serviceLocator.GetInstance<IProductService>().GetTopic((string)value, currentCulture);
                case "Description":
                    return serviceLocator.GetInstance<IProductService>().GetDescription((string)value, currentCulture, null);
                case "DescriptionOrEmpty":
                    string description = serviceLocator.GetInstance<IProductService>().GetDescription((string)value, currentCulture, null);
                    // If the returned description equals the article id itself, an empty string is
                    // returned instead, so the id is never shown as a description.
                    return description != (string)value ? description : "";
                case "Text":
                    return serviceLocator.GetInstance<IProductService>().GetText((string)value, currentCulture);
                case "DirectText":
                    return serviceLocator.GetInstance<IProductService>().GetIdText((string)value, currentCulture);
                // DynamicText uses the same lookup as Text.
                case "DynamicText":
                    return serviceLocator.GetInstance<IProductService>().GetText((string)value, currentCulture);
                case "Technical":
                    return serviceLocator.GetInstance<IProductService>().GetTechnicalText((string)value, currentCulture);
                case "DeviceFamilyText":
                    IProductService productService = serviceLocator.GetInstance<IProductService>();
                    // This reads the article's device family id; when it has a value, that id's
                    // text is shown, otherwise the article's normal text is shown.
                    Shared.Units.ValueWithUnit deviceFamilyId = productService.GetArticlePropertyValue((string)value, "DeviceFamilyText");
                    if (!deviceFamilyId.IsNull)
                    {
                        return productService.GetIdText(deviceFamilyId.AsString(null, false), currentCulture);
                    }
                    return productService.GetText((string)value, currentCulture);
                case "TextOrEmpty":
                    return (string)value == string.Empty ? string.Empty : serviceLocator.GetInstance<IProductService>().GetIdText((string)value, currentCulture);
                case "CableLength":
                    string cableArticleId = value.ToString();
                    // Joins the Length property with the localized meter unit; if the property
                    // lookup gives null, only the unit text remains, because a null operand joins
                    // as an empty string.
                    return serviceLocator.GetInstance<IProductService>().GetPropertyValueById(cableArticleId, "Length")?.ToString() +
                           serviceLocator.GetInstance<ITextAppComponent>().GetText("WlanDistanceCalculator.Units.Meter");
                case "ArticleText":
                    return serviceLocator.GetInstance<IProductService>().GetArticleText((string)value, currentCulture);
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
