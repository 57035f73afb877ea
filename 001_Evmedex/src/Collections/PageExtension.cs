/*
 * Lazily splits a sequence into consecutive chunks of pageSize items, pulling from one shared
 * enumerator as each chunk is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Collections {
    public static class PageExtension {
        public static IEnumerable<IEnumerable<T>> PageBy<T>(this IEnumerable<T> src,Int32 pageSize) {
            if (pageSize<=1) throw new ArgumentOutOfRangeException(nameof(pageSize),$"页大小不能小于等于{1}");
            var it = src.GetEnumerator();
            var page = new T[pageSize];
            while (it.MoveNext()) {
                var index = 0;
                do page[index++]=it.Current;while (index<pageSize&&it.MoveNext());
                // Example: five items with pageSize 2 yield two full arrays, then Take(1) over the
                // buffer.
                yield return index==pageSize?page:page.Take(index);
            }
        }
    }
}
