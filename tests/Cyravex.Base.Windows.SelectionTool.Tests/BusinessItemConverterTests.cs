/*
 * Checks the TypeConverter that TypeDescriptor finds for BusinessItem. An article yields its Mlfb
 * and Type, and a product its ProductType and Type. A product type yields the ProductType read
 * through the interface, and an order-number string yields the string with an empty Type. Rejected
 * strings and other types must throw, and null must give an item whose Id and Type are both null.
 * The private classes implement the model interfaces just far enough to feed the converter.
 */
using System;
using System.ComponentModel;
using Cyravex.Base.Windows.SelectionTool.Controls.BusinessControl;
using Cyravex.Business.Model;
using Xunit;

namespace Cyravex.Base.Windows.SelectionTool.Tests
{
    public class BusinessItemConverterTests
    {
        private class Article : IArticle
        {
            public string Mlfb { get; set; }
            public string Type { get; set; }
        }

        private class Product : IProduct
        {
            public string ProductType { get; set; }
            public string Type { get; set; }
        }

        private class ProductType : IProductType
        {
            /// <summary>
            /// Implemented explicitly, so the test passes only if the converter reads ProductType
            /// through IProductType.
            /// </summary>
            string IProductType.ProductType => "PT-1";
            public string Type => "Family";
        }

        private class ArticleAndProduct : Article, IProduct
        {
            /// <summary>
            /// Differs from Mlfb, so the Id checked at 720 shows which interface the converter
            /// read.
            /// </summary>
            public string ProductType => "from product";
        }

        private static readonly TypeConverter Converter = TypeDescriptor.GetConverter(typeof(BusinessItem));

        private static BusinessItem Convert(object value) => (BusinessItem)Converter.ConvertFrom(value);

        [Fact]
        public void ArticleProductProductTypeAndOrderNumberBecomeItems()
        {
            var fromArticle = Convert(new Article { Mlfb = "1CX2100-4AA10-0AB0", Type = "Article" });
            Assert.Equal(("1CX2100-4AA10-0AB0", "Article"), (fromArticle.Id, fromArticle.Type));

            var fromProduct = Convert(new Product { ProductType = "CX-100", Type = "Product" });
            Assert.Equal(("CX-100", "Product"), (fromProduct.Id, fromProduct.Type));

            var fromProductType = Convert(new ProductType());
            Assert.Equal(("PT-1", "Family"), (fromProductType.Id, fromProductType.Type));

            var fromString = Convert("1CX2100-4AA10-0AB0");
            Assert.Equal(("1CX2100-4AA10-0AB0", string.Empty), (fromString.Id, fromString.Type));
        }

        [Fact]
        public void AnArticleThatIsAlsoAProductIsReadAsArticle()
        {
            var item = Convert(new ArticleAndProduct { Mlfb = "1CX3010-2BB20", Type = "Article" });

            Assert.Equal("1CX3010-2BB20", item.Id);
        }

        [Fact]
        public void RejectedStringsAndOtherTypesThrowAndNullIsEmpty()
        {
            // xUnit's Assert.Throws demands the exact type, so a FormatException or a
            // NotSupportedException would fail these lines; only System.Exception itself passes.
            Assert.Throws<Exception>(() => Convert("no order number"));
            Assert.Throws<Exception>(() => Convert(42));

            var empty = Convert(null);
            Assert.Null(empty.Id);
            Assert.Null(empty.Type);
        }
    }
}
