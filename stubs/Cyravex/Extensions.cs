// Stand-in for the maker's string and dictionary helpers.
using System;
using System.Collections.Generic;

namespace Cyravex.Text
{
    public static class StringExtensions
    {
        public static string[] SplitOnSeperator(this string value, string separator)
        {
            return value.Split(new[] { separator }, StringSplitOptions.None);
        }
    }
}

namespace Cyravex.Collections.Generic
{
    public static class DictionaryExtensions
    {
        /// <summary>The value under the key, or the default where the key is missing.</summary>
        public static TValue GetKeyValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.TryGetValue(key, out var value) ? value : default(TValue);
        }

        /// <summary>Adds the value, or replaces the one under the key.</summary>
        public static void SetKeyValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }
    }
}
