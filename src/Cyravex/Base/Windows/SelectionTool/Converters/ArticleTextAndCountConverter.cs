/*
 * Combines a nullable count and a text from a multi-binding into one display string, putting the
 * count in front of the text when it is present; converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace Cyravex.Base.Windows.SelectionTool.Converters
{
    internal class ArticleTextAndCountConverter : IMultiValueConverter
    {
        private const int ValueCount = 2;

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (ValueCount != values.Length)
            {
                throw new ArgumentException(String.Format("converter needs {0} values", ValueCount));
            }

            int? count = values[0] as int?;
            string text = values[1] as string;

            if (!count.HasValue)
            {
                return text;
            }

            // For example, values {3, "Cable"} give "3x Cable", while a first value that is not an
            // int, such as null, leaves the text alone.
            return String.Format("{0}x {1}", count.Value, text);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
