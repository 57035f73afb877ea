/*
 * Carries one page of rows together with the total row count of the whole query. The factories
 * take both values directly, run a count callback and then a listing callback, or map an existing
 * result to another row type. Empty cases return the shared Empty instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex
{
    public sealed class PagingResult<T>
    {
        private PagingResult(int total, T[] rows)
        {
            Total = total;
            Rows = rows;
        }

        public int Total { get; }
        public T[] Rows { get; }

        public bool IsEmpty()
        {
            return Total == 0 || Rows.Length == 0;
        }

        public static readonly PagingResult<T> Empty = new PagingResult<T>(0, []);

        public static PagingResult<T> From(int total, IEnumerable<T> rows)
        {
            return new PagingResult<T>(total, rows.ToArray());
        }

        public static PagingResult<T> From<TContext>(TContext context, Func<TContext, int> counting, Func<TContext, IEnumerable<T>> listing)
        {
            var total = counting(context);

            // With a zero count, the listing callback is never run.
            if (total == 0)
            {
                return Empty;
            }

            return new PagingResult<T>(total, listing(context).ToArray());
        }

        public static PagingResult<T> From<TSource>(PagingResult<TSource> source, Func<TSource, T> converting)
        {
            // A source with a positive Total but no rows also counts as empty, so its Total is not
            // carried over.
            if (source.IsEmpty())
            {
                return Empty;
            }

            return new PagingResult<T>(source.Total, source.Rows.Select(converting).ToArray());
        }
    }
}
