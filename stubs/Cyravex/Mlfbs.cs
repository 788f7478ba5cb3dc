// Stand-in for the maker's order number (MLFB) check.
using System;
using System.Text.RegularExpressions;

namespace Cyravex.Business.SelectionTool.Model
{
    public static class Mlfbs
    {
        // Groups of upper-case letters and digits joined by '-' or ' ', with at least one digit.
        private static readonly Regex MlfbPattern = new Regex(@"^(?=.*[0-9])[A-Z0-9]+([- ][A-Z0-9]+)*$");

        /// <summary>Tells whether the text is an order number; with throwIfInvalid a rejected text throws instead.</summary>
        public static bool Check(string mlfb, bool throwIfInvalid)
        {
            var valid = mlfb != null && MlfbPattern.IsMatch(mlfb);
            if (!valid && throwIfInvalid)
            {
                throw new FormatException($"'{mlfb}' is no order number.");
            }
            return valid;
        }
    }
}
