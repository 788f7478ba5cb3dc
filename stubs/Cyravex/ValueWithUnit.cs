// Stand-in for the maker's value with a unit.
using System;
using System.Globalization;

namespace Cyravex.Shared.Units
{
    public class ValueWithUnit
    {
        private readonly object _value;
        private readonly string _unit;

        public ValueWithUnit(object value, string unit)
        {
            _value = value;
            _unit = unit;
        }

        public bool IsNull => _value == null;

        public string AsString(IFormatProvider formatProvider, bool withUnit)
        {
            var text = Convert.ToString(_value, formatProvider ?? CultureInfo.InvariantCulture);
            return withUnit && !string.IsNullOrEmpty(_unit) ? text + " " + _unit : text;
        }

        /// <summary>The value without its unit.</summary>
        public override string ToString()
        {
            return AsString(CultureInfo.CurrentCulture, false);
        }
    }
}
