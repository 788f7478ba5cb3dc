// Stand-in for the maker's value with a unit.
using System;
using System.Globalization;

namespace Cyravex.Shared.Units
{
    public class ValueWithUnit
    {
        public ValueWithUnit(object value, string unit)
        {
            Value = value;
            Unit = unit;
        }

        public object Value { get; }

        public string Unit { get; }

        public bool IsNull => Value == null;

        public string AsString(IFormatProvider formatProvider, bool withUnit)
        {
            var text = Convert.ToString(Value, formatProvider ?? CultureInfo.InvariantCulture);
            return withUnit && !string.IsNullOrEmpty(Unit) ? text + " " + Unit : text;
        }

        /// <summary>The value without its unit.</summary>
        public override string ToString()
        {
            return AsString(CultureInfo.CurrentCulture, false);
        }
    }
}
