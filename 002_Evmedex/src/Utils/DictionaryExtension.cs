/*
 * Dictionary helpers for add-or-replace, for lookups that return a fallback instead of throwing,
 * and for registering one value under several case variants of each key. The lookup helpers go
 * through TryGetValue, so a missing key takes a single lookup and raises no KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Utils
{
    /// <summary>字典实用工具</summary>
    public static class DictionaryExtension
    {
        /// <summary>尝试将键和值添加到字典中：如果不存在，则添加；如果存在，则替换；</summary>
        /// <typeparam name="TK">键和值的类型</typeparam>
        /// <typeparam name="TV">键和值的类型</typeparam>
        /// <param name="dictionary">字典</param>
        /// <param name="key">添加的键</param>
        /// <param name="value">添加的值</param>
        /// <returns>
        /// 如果是新键，且添加成功，则返回true；
        /// 如果是已存在的键，则替换新值，并返回false。
        /// </returns>
        public static bool TryAdd<TK, TV>(this IDictionary<TK, TV> dictionary, TK key, TV value)
        {
            // Takes two dictionary operations in either branch. The value is stored in both cases,
            // and the return value only reports whether the key was new.
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, value);
                return true;
            }
            else
            {
                dictionary[key] = value;
                return false;
            }
        }

        /// <summary>尝试获取键对应的值，不存在时则返回默认值</summary>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="dictionary">字典对象</param>
        /// <param name="key">键</param>
        /// <returns>当键存在时返回键对应的值，否则返回类型默认值</returns>
        public static T GetValue<T>(this IDictionary<object, object> dictionary, object key) where T : new()
        {
            // Passes default(T) as the fallback, so a missing key gives null for reference types
            // and zero for numeric types.
            return GetValue<T>(dictionary, key, default(T));
        }

        /// <summary>尝试获取键对应的值，不存在时则返回默认值</summary>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="dictionary">字典对象</param>
        /// <param name="key">键</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>当键存在时返回键对应的值，否则返回设定的默认值</returns>
        public static T GetValue<T>(this IDictionary<object, object> dictionary, object key, T defaultValue)
        {

            // A stored value is cast straight to T, so a value of another type, or a null stored
            // for a value-type T, throws instead of returning the fallback.
            if (!dictionary.TryGetValue(key, out object val))
            {
                return defaultValue;
            }
            return (T)val;
        }

        /// <summary>尝试获取键对应的值，不存在时则返回默认值</summary>
        /// <typeparam name="K">键类型</typeparam>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="dictionary">字典对象</param>
        /// <param name="key">键</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>当键存在时返回键对应的值，否则返回设定的默认值</returns>
        public static T GetValue<K, T>(this IReadOnlyDictionary<K, T> dictionary, K key, T defaultValue = default)
        {
            // A present key returns its value even when that value equals default.
            if (!dictionary.TryGetValue(key, out T val))
            {
                return defaultValue;
            }
            return val;
        }

        /// <summary>尝试获取键对应的值，不存在时则返回默认值</summary>
        /// <typeparam name="K">键类型</typeparam>
        /// <typeparam name="T">值集合的元素类型</typeparam>
        /// <param name="dictionary">字典对象</param>
        /// <param name="key">键</param>
        /// <returns>当键存在时返回键对应的值，否则返回空集合</returns>
        public static IEnumerable<T> ForceGetValues<K, T>(this IReadOnlyDictionary<K, IEnumerable<T>> dictionary, K key)
        {
            if (!dictionary.TryGetValue(key, out IEnumerable<T> val))
            {
                // A missing key gives an empty sequence, so callers can enumerate without a null
                // check. A key stored with a null value still returns null.
                return System.Linq.Enumerable.Empty<T>();
            }
            return val;
        }

        /// <summary>为一个对象添加多个键的映射。</summary>
        /// <typeparam name="T">字典值对象的类型。</typeparam>
        /// <param name="dictionary">字典对象。</param>
        /// <param name="obj">映射的对象。</param>
        /// <param name="keywords">映射的键列表。</param>
        public static void AddMap<T>(this IDictionary<string, T> dictionary, T obj, params string[] keywords)
        {
            // Each non-empty keyword maps to obj under its given spelling, its lower case and its
            // upper case. "Key" adds "Key", "key" and "KEY", while "key" adds only two entries
            // because two spellings coincide.
            foreach (string k in keywords)
            {
                if (!string.IsNullOrEmpty(k))
                {
                    // Existing entries are never replaced, so the first object registered under a
                    // spelling keeps it.
                    if (!dictionary.ContainsKey(k))
                    {
                        dictionary.Add(k, obj);
                    }
                    if (!dictionary.ContainsKey(k.ToLower()))
                    {
                        dictionary.Add(k.ToLower(), obj);
                    }
                    if (!dictionary.ContainsKey(k.ToUpper()))
                    {
                        dictionary.Add(k.ToUpper(), obj);
                    }
                }
            }
        }
    }
}
