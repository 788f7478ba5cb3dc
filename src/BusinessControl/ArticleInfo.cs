/*
 * A templated panel showing a BusinessItem, with an optional count, a flag, and extra content
 * docked at a chosen side. BusinessItem holds only an Id and a Type string. Its TypeConverter
 * builds one from an article, a product, a product type or a string that passes Mlfbs.Check, so
 * XAML and bindings can supply any of these.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Cyravex.Business.Model;
using Cyravex.Business.SelectionTool.Model;

namespace Cyravex.Base.Windows.SelectionTool.Controls.BusinessControl
{
    public class ArticleInfo : Control
    {
        public static readonly DependencyProperty ArticleCountProperty;
        public static readonly DependencyProperty ArticleProperty;
        public static readonly DependencyProperty ShowSiosProperty;
        public static readonly DependencyProperty ExtensionContentProperty;
        public static readonly DependencyProperty ExtensionsContentPlacementProperty;

        static ArticleInfo()
        {
            // The count is null by default, which allows "no count" as a separate value from zero.
            ArticleCountProperty = DependencyProperty.Register("ArticleCount", typeof(int?), typeof(ArticleInfo), new PropertyMetadata(null));
            // Default metadata values are shared, so every ArticleInfo without its own Article
            // reads the same BusinessItem instance.
            ArticleProperty = DependencyProperty.Register("Article", typeof(BusinessItem), typeof(ArticleInfo), new PropertyMetadata(new BusinessItem()));
            ShowSiosProperty = DependencyProperty.Register("ShowSios", typeof(bool), typeof(ArticleInfo), new PropertyMetadata(true));
            ExtensionContentProperty = DependencyProperty.Register("ExtensionContent", typeof(object), typeof(ArticleInfo), new PropertyMetadata(null));
            // The extension content is docked at the bottom unless this property is set.
            ExtensionsContentPlacementProperty = DependencyProperty.Register("ExtensionsContentPlacement", typeof(Dock), typeof(ArticleInfo), new PropertyMetadata(Dock.Bottom));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ArticleInfo), new FrameworkPropertyMetadata(typeof(ArticleInfo)));
        }

        public BusinessItem Article
        {
            get => (BusinessItem)GetValue(ArticleProperty);
            set => SetValue(ArticleProperty, value);
        }

        public int? ArticleCount
        {
            get => (int?)GetValue(ArticleCountProperty);
            set => SetValue(ArticleCountProperty, value);
        }

        public bool ShowSios
        {
            get => (bool)GetValue(ShowSiosProperty);

            set
            {
                SetValue(ShowSiosProperty, value);
            }
        }

        public object ExtensionContent
        {
            get => GetValue(ExtensionContentProperty);
            set => SetValue(ExtensionContentProperty, value);
        }

        public Dock ExtensionsContentPlacement
        {
            get => (Dock)GetValue(ExtensionsContentPlacementProperty);
            set => SetValue(ExtensionsContentPlacementProperty, value);
        }
    }

    /// <summary>
    /// The attribute makes XAML strings and values of other types convertible to BusinessItem
    /// through BusinessItemConverter.
    /// </summary>
    [TypeConverter(typeof(BusinessItemConverter))]
    public class BusinessItem
    {
        public BusinessItem()
        {
        }

        public BusinessItem(string id,string type)
            :this()
        {
            this.Id = id;
            this.Type = type;
        }

        public string Id { get; set; }

        public string Type { get; set; }
    }

    internal class BusinessItemConverter : TypeConverter
    {
        /// <summary>
        /// Only declares the accepted source types: IArticle, IProduct, IProductType implementers
        /// and string. The conversion rules are in ConvertFrom.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (typeof(IArticle).IsAssignableFrom(sourceType))
            {
                return true;
            }
            if (typeof(IProduct).IsAssignableFrom(sourceType))
            {
                return true;
            }
            if (typeof(IProductType).IsAssignableFrom(sourceType))
            {
                return true;
            }
            if (sourceType == typeof(string))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The checks run in order, so an object that implements both IArticle and IProduct becomes
        /// an item built from Mlfb. Null gives an empty BusinessItem. Any other type throws.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
            {
                return new BusinessItem();
            }
            var article = value as IArticle;
            if (article != null)
            {
                return new BusinessItem(article.Mlfb, article.Type);
            }
            var product = value as IProduct;
            if (product != null)
            {
                // For a product, the Id comes from its ProductType string.
                return new BusinessItem(product.ProductType, product.Type);
            }
            var productType = value as IProductType;
            if (productType != null)
            {
                return new BusinessItem(productType.ProductType, productType.Type);
            }
            var stringValue = value as string;
            // A string becomes an item with an empty Type only if Mlfbs.Check accepts it. A string
            // that fails falls through to the exception.
            if (stringValue != null && Mlfbs.Check(stringValue, false))
            {
                return new BusinessItem(stringValue, string.Empty);
            }
            throw new Exception($"The type '{value.GetType()}' is invalid for the converter. (Expected: e.g. {nameof(IArticle)})");
        }
    }
}
