/*
 * Immutable outcome of a data merge: a row count and an optional last-updated time, null when not
 * supplied.
 */
using System;

namespace Evmedex.Data
{
    /// <summary>
    /// 数据合并结果。
    /// </summary>
    public sealed class DataMergingResult
    {
        public DataMergingResult(Int32 rows, DateTime? lastUpdated = null)
        {
            Rows = rows;
            LastUpdated = lastUpdated;
        }

        public Int32 Rows { get; }

        public DateTime? LastUpdated { get; }
    }
}
