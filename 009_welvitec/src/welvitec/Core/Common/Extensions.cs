using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace welvitec.Core.Common
{
    /// <summary>
    /// Extension methods shared by the ECO platform libraries.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Gets the exception's full text: type, message, inner exceptions and stack traces; "" for null.
        /// </summary>
        public static string ToFullString(this Exception exception)
        {
            return exception == null ? "" : exception.ToString();
        }

        /// <summary>
        /// Casts each element of a non-generic collection to T.
        /// </summary>
        public static T[] ToArray<T>(this IEnumerable source)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            return source.Cast<T>().ToArray();
        }

        public static string Join(this IEnumerable<string> values, string separator)
        {
            return string.Join(separator, values);
        }

        public static HashSet<T> ToSet<T>(this IEnumerable<T> items)
        {
            return new HashSet<T>(items);
        }

        public static void Each<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
                action(item);
        }

        public static void SetKeyRange<K, V>(this IDictionary<K, V> dictionary, IEnumerable<K> keys, V value)
        {
            foreach (K key in keys)
                dictionary[key] = value;
        }

        public static void RemoveKeyRange<K, V>(this IDictionary<K, V> dictionary, IEnumerable<K> keys)
        {
            foreach (K key in keys)
                dictionary.Remove(key);
        }
    }
}
