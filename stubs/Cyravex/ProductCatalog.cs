// Stand-in for the maker's product service: a catalogue that its owner fills with texts and
// property values. A text that isn't stored gives back the id.
using System.Collections.Generic;
using System.Globalization;
using Cyravex.Shared.Units;

namespace Cyravex.Business.SelectionTool.Services
{
    public enum ProductTextKind
    {
        Short,
        Topic,
        Description,
        Text,
        IdText,
        Technical,
        Article
    }

    public class ProductCatalog : IProductService
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
        private readonly Dictionary<string, ValueWithUnit> _properties = new Dictionary<string, ValueWithUnit>();

        public void AddText(string id, CultureInfo culture, ProductTextKind kind, string text)
        {
            _texts[TextKey(id, culture, kind)] = text;
        }

        public void AddProperty(string id, string propertyName, ValueWithUnit value)
        {
            _properties[PropertyKey(id, propertyName)] = value;
        }

        public string GetTextShort(string productId, CultureInfo culture) => Lookup(productId, culture, ProductTextKind.Short, productId);

        public string GetTopic(string productId, CultureInfo culture) => Lookup(productId, culture, ProductTextKind.Topic, productId);

        /// <summary>Without a stored description, the fallback or else the id.</summary>
        public string GetDescription(string productId, CultureInfo culture, string fallback) => Lookup(productId, culture, ProductTextKind.Description, fallback ?? productId);

        public string GetText(string productId, CultureInfo culture) => Lookup(productId, culture, ProductTextKind.Text, productId);

        public string GetIdText(string id, CultureInfo culture) => Lookup(id, culture, ProductTextKind.IdText, id);

        public string GetTechnicalText(string productId, CultureInfo culture) => Lookup(productId, culture, ProductTextKind.Technical, productId);

        public string GetArticleText(string articleId, CultureInfo culture) => Lookup(articleId, culture, ProductTextKind.Article, articleId);

        public ValueWithUnit GetArticlePropertyValue(string articleId, string propertyName) => GetPropertyValueById(articleId, propertyName);

        /// <summary>The stored value, or one that IsNull for an unknown property.</summary>
        public ValueWithUnit GetPropertyValueById(string id, string propertyName)
        {
            return _properties.TryGetValue(PropertyKey(id, propertyName), out var value) ? value : new ValueWithUnit(null, null);
        }

        /// <summary>The stored text, or the fallback where none is stored.</summary>
        private string Lookup(string id, CultureInfo culture, ProductTextKind kind, string fallback)
        {
            return _texts.TryGetValue(TextKey(id, culture, kind), out var text) ? text : fallback;
        }

        private static string TextKey(string id, CultureInfo culture, ProductTextKind kind)
        {
            return kind + "|" + culture?.Name + "|" + id;
        }

        private static string PropertyKey(string id, string propertyName)
        {
            return id + "|" + propertyName;
        }
    }
}
