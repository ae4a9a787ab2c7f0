/*
 * Dictionary lookups for bool, string and int values. Each returns the caller's default, or the
 * type's usual default, when the dictionary is null or lacks the key, instead of throwing.
 */
using System.Collections.Generic;

namespace LostInBardo.Extensions
{
    public static class DictionaryExtension
    {
        public static bool GetSafeValue<T>(this Dictionary<T, bool> dic, T key, bool defaultValue = false)
        {
            // The null check comes first, so ContainsKey is never called on a null dictionary.
            return dic != null && dic.ContainsKey(key)
                ? dic[key]
                : defaultValue;
        }

        public static string GetSafeValue<T>(this Dictionary<T, string> dic, T key, string defaultValue = "")
        {
            return dic != null && dic.ContainsKey(key)
                ? dic[key]
                : defaultValue;
        }

        public static int GetSafeValue<T>(this Dictionary<T, int> dic, T key, int defaultValue = 0)
        {
            return dic != null && dic.ContainsKey(key)
                ? dic[key]
                : defaultValue;
        }
    }
}
