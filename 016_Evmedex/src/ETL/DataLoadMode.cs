namespace Evmedex.ETL
{
    /// <summary>
    /// Loading modes: once, full reload, time-based increment and ID-based increment. The XML
    /// reader parses them case-insensitively.
    /// </summary>
    public enum DataLoadMode
    {
        /// <summary>
        /// 一次标准
        /// </summary>
        Disposable,
        /// <summary>
        /// 全量
        /// </summary>
        Fully,
        /// <summary>
        /// 基于时间的增量
        /// </summary>
        Incremental,
        /// <summary>
        /// 基于ID的增量
        /// </summary>
        Sequential,
    }
}
