/*
 * An immutable triple of attribute, property name and property value whose equality and hash are
 * based on all three strings, so two instances with the same values act as the same key in hashed
 * collections.
 */
using System.Diagnostics;
using System.Text;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml
{
    [DebuggerDisplay("Attribute={Attribute}, PropertyName={PropertyName}, PropertyValue={PropertyValue}")]
    public class XamlRendererCustomizeProperty
    {
        public XamlRendererCustomizeProperty(string attribute, string propertyName, string propertyValue)
        {
            Attribute = attribute;
            PropertyName = propertyName;
            PropertyValue = propertyValue;
        }

        public string Attribute { get; private set; }
        public string PropertyName { get; private set; }
        public string PropertyValue { get; private set; }

        /// <summary>
        /// Delegates to the typed overload, so null or an object of another type compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var xamlProperty = obj as XamlRendererCustomizeProperty;
            if (xamlProperty == null)
            {
                return false;
            }
            return Equals(xamlProperty);
        }

        public bool Equals(XamlRendererCustomizeProperty xamlProperty)
        {
            if (xamlProperty == null)
            {
                return false;
            }
            // Uses ordinal string comparison: a difference in case in any of the three fields
            // makes the properties unequal.
            return Attribute == xamlProperty.Attribute && (PropertyName == xamlProperty.PropertyName &&
                                                           PropertyValue == xamlProperty.PropertyValue);
        }

        /// <summary>
        /// Equal instances always hash alike, because equality requires all three strings to match
        /// and the hash joins those same strings; a null field adds nothing to the joined text.
        /// </summary>
        public override int GetHashCode()
        {
            var stringHashBuilder = new StringBuilder();
            stringHashBuilder.Append(PropertyName);
            stringHashBuilder.Append(PropertyValue);
            stringHashBuilder.Append(Attribute);
            return stringHashBuilder.ToString().GetHashCode();
        }
    }
}
