/*
 * Keeps string-keyed values in a list sorted by key, so every lookup, insert and removal goes
 * through one binary search, Find, which also gives the insertion point for a missing key.
 * Assigning null through the indexer removes a key, and Get adds a value built by a callback when
 * the key is absent. Key comparison follows the ignoreCase flag fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Collections {
    /// <summary>
    /// 无限量字符串映射
    /// </summary>
    public sealed class StringMap<T> : IReadOnlyCollection<KeyValuePair<string, T>> {
        /// <summary>
        /// Entries held in ascending key order; Find's binary search depends on this order.
        /// </summary>
        private readonly List<KeyValuePair<string, T>> _List;
        /// <summary>
        /// Passed to String.Compare in Find, so it decides whether keys that differ only by case
        /// match.
        /// </summary>
        private readonly Boolean _IgnoreCase;

        /// <summary>
        /// 不带容量参数的构造函数
        /// </summary>
        /// <param name="ignoreCase">是否忽略大小写</param>
        public StringMap(Boolean ignoreCase = true) {
            _IgnoreCase = ignoreCase;
            _List = new List<KeyValuePair<string, T>>();
        }

        /// <summary>
        /// Sorts the given pairs by key before storing them, so Find can search them.
        /// </summary>
        internal StringMap(IEnumerable<KeyValuePair<string, T>> list, Boolean ignoreCase = true) {
            _List = new List<KeyValuePair<string, T>>(list.OrderBy(kv => kv.Key));
            _IgnoreCase = ignoreCase;
        }

        /// <summary>
        /// 使用来源初始化构造函数
        /// </summary>
        public StringMap(IEnumerable<T> source, Func<T, string> keyGetter, Boolean ignoreCase = true) {
            _IgnoreCase = ignoreCase;
            _List = source.Select(t => new KeyValuePair<string, T>(keyGetter.Invoke(t), t)).OrderBy(kv => kv.Key).ToList();
        }

        /// <summary>
        /// 二分查找
        /// </summary>
        /// <param name="key">指定键</param>
        /// <param name="index">输出下标</param>
        private Boolean Find(String key, out Int32 index) {
            // On a hit, index is the match; on a miss it is lbound, the slot where the key would
            // go to keep order. Example: keys a, c, e and key d: mid 1 (c<d) sets lbound 2, then
            // mid 2 (e>d) sets rbound 1, the loop ends, and index is 2.
            var lbound=0;
            var rbound=_List.Count-1;
            while (lbound<=rbound) {
                var mid=(lbound+rbound)>>1;
                var dif=String.Compare(_List[mid].Key,key,_IgnoreCase);
                if (dif==0) {
                    index=mid;
                    return true;
                } else if (dif<0) {
                    lbound=mid+1;
                } else {
                    rbound=mid-1;
                }
            }
            index=lbound;
            return false;
        }

        /// <summary>
        /// 获取所有键(按键顺序)
        /// </summary>
        public IEnumerable<string> Keys => _List.Select(v => v.Key);

        /// <summary>
        /// 获取所有值(按键顺序)
        /// </summary>
        public IEnumerable<T> Values => _List.Select(v => v.Value);

        /// <summary>
        /// 检查指定键是否存在
        /// </summary>
        /// <param name="key">指定字符串键</param>
        /// <returns>存在返回true,不存在返回false</returns>
        public Boolean ContainsKey(String key) {
            if (Find(key,out _))
                return true;
            return false;
        }

        /// <summary>
        /// 标准索引器
        /// </summary>
        /// <param name="key">指定字符串键</param>
        /// <returns>与键对应的值,如果没有则返回空值</returns>
        public T this[String key] {
            get {
                if (Find(key,out var index))
                    return this._List[index].Value;
                // A missing key gives default(T): null for reference types, zero for numbers.
                return default;
            }
            set {
                // Assigning null removes the key instead of storing a null entry; removing a key
                // that is absent does nothing.
                if (!ReferenceEquals(value,null)) {
                    // A hit replaces the entry in place, keeping the new key's spelling, which
                    // matters when ignoreCase lets "ABC" match "abc"; a miss inserts at Find's
                    // index so the list stays sorted.
                    if (Find(key,out var index))
                        this._List[index]=new KeyValuePair<String,T>(key,value);
                    else
                        this._List.Insert(index,new KeyValuePair<String,T>(key,value));
                } else {
                    if (Find(key,out var index))
                        this._List.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// 如果存在,则取值
        /// </summary>
        /// <param name="key">指定键</param>
        /// <param name="result">输出的值</param>
        public Boolean TryGet(String key,out T result) {
            if (!Find(key,out var index)) {
                result=default;
                return false;
            } else {
                result=_List[index].Value;
                return true;
            }
        }

        /// <summary>
        /// 获取制定的值,如果不存在则创建并添加
        /// </summary>
        /// <param name="key">指定键</param>
        /// <param name="creating">创建函数</param>
        public T Get(String key,Func<String,T> creating) {
            if (Find(key,out var index))
                return _List[index].Value;
            // creating runs only on a miss, and its result, even null, is inserted at Find's index
            // and returned.
            var temp = creating(key);
            _List.Insert(index,new KeyValuePair<String,T>(key,temp));
            return temp;
        }

        /// <summary>
        /// 获取集合长度
        /// </summary>
        public Int32 Count => _List.Count;

        /// <summary>
        /// 清除所有项
        /// </summary>
        public void Clear() {
            _List.Clear();
        }

        /// <summary>
        /// Enumerates in key order; changing the map during enumeration makes List's enumerator
        /// throw.
        /// </summary>
        public IEnumerator<KeyValuePair<string,T>> GetEnumerator() {
            return _List.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return _List.GetEnumerator();
        }
    }
}
