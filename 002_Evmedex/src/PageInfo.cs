namespace Evmedex
{
    /// <summary>
    /// 分页信息类
    /// </summary>
    public sealed class PageInfo<T>
    {
        /// <summary>
        /// 每一页要读取的记录数
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 当前页的索引
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 总的记录数
        /// </summary>
        public int RowCount { get; set; }

        /// <summary>
        /// 当前页的数据
        /// </summary>
        public T[] CurrentPage { get; set; }
    }
}
