/*
 * Equality comparer that judges objects of type T by a key taken from each through keySelector,
 * handing both equality and hashing to a comparer for the key type. Using the same key in Equals
 * and GetHashCode keeps the two consistent, as hash-based collections require.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Utils {
    /// <summary>通用相等性比较器</summary>
    /// <typeparam name="T">比较器所关注对象类型</typeparam>
    /// <typeparam name="V">比较器实际比较的关键字段的值</typeparam>
    internal sealed class CommonEqualityComparer<T, V> : IEqualityComparer<T>
    {
        private Func<T, V> keySelector;
        private IEqualityComparer<V> comparer;
        public CommonEqualityComparer(Func<T, V> keySelector, IEqualityComparer<V> comparer)
        {
            this.keySelector = keySelector;
            this.comparer = comparer;
        }
        /// <summary>
        /// Uses the default equality for V when no key comparer is supplied.
        /// </summary>
        public CommonEqualityComparer(Func<T, V> keySelector) : this(keySelector, EqualityComparer<V>.Default) {

        }


        public bool Equals(T x, T y)
        {
            return comparer.Equals(keySelector(x), keySelector(y));
        }

        public int GetHashCode(T obj)
        {
            return comparer.GetHashCode(keySelector(obj));
        }
    }
}
