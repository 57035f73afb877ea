using System;
using System.Collections.Generic;
using System.Linq;


namespace Evmedex
{
    /// <summary>
    /// 分页列举的结果
    /// </summary>
    public sealed class PagingResult<T>
    {
        /// <summary>分页结果的空实例。</summary>
        public static readonly PagingResult<T> Empty = new PagingResult<T>(0, Array.Empty<T>());

        /// <summary>使用具体行数及实际数据初始化 <see cref="PagingResult{T}" /> 类。</summary>
        /// <param name="total">统计的总行数。</param>
        /// <param name="rows">实际数据。</param>
        private PagingResult(int total, T[] rows)
        {
            // Total is the overall row count, while rows holds only the current page, so Total can
            // be larger than Rows.Length.
            Total = total;
            Rows = rows;
        }

        /// <summary>统计的总行数。</summary>
        /// <value>统计的总行数。</value>
        public int Total { get; }

        /// <summary>实际数据。</summary>
        /// <value>实际数据。</value>
        public T[] Rows { get; }

        /// <summary>是否为空结果。</summary>
        /// <value><see langword="true" />如果为空结果集；否则为<see langword="false" />。</value>
        public bool IsEmpty() => Total == 0 || Rows.Length == 0;

        /// <summary>使用具体行数及实际数据初始化 <see cref="PagingResult{T}" /> 类。</summary>
        /// <param name="total">统计的总行数。</param>
        /// <param name="rows">实际数据。</param>
        /// <returns>初始化后的 <see cref="PagingResult{T}" /> 类。</returns>
        public static PagingResult<T> From(int total, IEnumerable<T> rows)
        {
            // rows is copied into a fresh array, so later changes to the source do not show here.
            // A null rows value throws.
            return new PagingResult<T>(total, rows.ToArray());
        }

        /// <summary>使用上下文依次进行数量统计、获取列表，并初始化 <see cref="PagingResult{T}" /> 类。</summary>
        /// <param name="context">计数统计及获取列表的处理所需要的上下文。</param>
        /// <param name="counting">计数统计的处理方法。</param>
        /// <param name="listing">获取列表的处理方法。</param>
        /// <returns>初始化后的 <see cref="PagingResult{T}" /> 类。</returns>
        public static PagingResult<T> From<TContext>(TContext context, Func<TContext, int> counting, Func<TContext, IEnumerable<T>> listing)
        {
            int total = counting(context);
            // listing is skipped when the count is zero, saving the second query. The shared Empty
            // instance is returned.
            if (total == 0) return PagingResult<T>.Empty;
            return new PagingResult<T>(total, listing(context).ToArray());
        }

        /// <summary>将源分页结果转换为其它分页结果。</summary>
        /// <typeparam name="TSource">源分页结果的实体元素类型。</typeparam>
        /// <param name="source">源分页结果。</param>
        /// <param name="converting">源分页结果元素转换为目标元素类型的处理方法。</param>
        /// <returns>转换后的 <see cref="PagingResult{T}" /> 实例。</returns>
        public static PagingResult<T> From<TSource>(PagingResult<TSource> source, Func<TSource, T> converting)
        {
            // A source is empty if either Total is 0 or there are no rows. In both cases
            // converting is never called.
            if(source.IsEmpty())
            {
                return PagingResult<T>.Empty;
            }
            // Total is carried over unchanged; only the rows of the current page are converted.
            return new PagingResult<T>(source.Total, source.Rows.Select(converting).ToArray());
        }
    }
}
