using System;

namespace Evmedex.Data
{
    /// <summary>
    /// 数据表分组类型。
    /// </summary>
    public enum DataTableGroupKind : Byte
    {
        /// <summary>
        /// 架构。
        /// </summary>
        Schema,
        /// <summary>
        /// 数据库。
        /// </summary>
        Database,
        /// <summary>
        /// 服务器。
        /// </summary>
        Server,
    }

    /// <summary>
    /// 数据表分组。
    /// </summary>
    public abstract class DataTableGroup
    {
        /// <summary>
        /// 构建一个的数据表分组实例。
        /// </summary>
        /// <param name="name">映射名称。</param>
        /// <param name="comment">备注。</param>
        protected DataTableGroup(String name, String comment = null)
        {
            // DataTableMap takes this Name as its SchemaName, whatever Kind the group has.
            Name = name;
            Comment = comment;
        }

        /// <summary>
        /// 获取数据表分组类型。
        /// </summary>
        public abstract DataTableGroupKind Kind { get; }

        /// <summary>
        /// 获取映射名称。
        /// </summary>
        public String Name { get; }

        /// <summary>
        /// 获取备注。
        /// </summary>
        public String Comment { get; }
    }

    /// <summary>
    /// 数据架构分组。
    /// </summary>
    public class DataSchemaMap<TD> : DataTableGroup where TD : DataCatalogMap
    {
        /// <summary>
        /// 构建一个数据架构分组的实例。
        /// </summary>
        /// <param name="database">所属数据库。</param>
        /// <param name="name">映射名称。</param>
        /// <param name="comment">备注。</param>
        public DataSchemaMap(TD database, String name, String comment = null) : base(name, comment)
        {
            // A schema points back to its catalog, but the catalog keeps no list of its schemas.
            Database = database;
        }

        /// <summary>
        /// 获取数据表分组类型。
        /// </summary>
        public override DataTableGroupKind Kind => DataTableGroupKind.Schema;

        /// <summary>
        /// 获取数据所在的数据库。
        /// </summary>
        public TD Database { get; }
    }

    /// <summary>
    /// 数据库分组。
    /// </summary>
    public class DataCatalogMap : DataTableGroup
    {
        /// <summary>
        /// 构建一个数据库分组的实例。
        /// </summary>
        /// <param name="name">映射名称。</param>
        /// <param name="providerName">提供者名称。</param>
        /// <param name="comment">备注。</param>
        public DataCatalogMap(String name, String providerName, String comment = null) : base(name, comment)
        {
            // The provider name is stored as given, with no check against known providers.
            ProviderName = providerName;
        }

        /// <summary>
        /// 获取数据表分组类型。
        /// </summary>
        public override DataTableGroupKind Kind => DataTableGroupKind.Database;

        /// <summary>
        /// 数据服务提供者名称。
        /// </summary>
        public String ProviderName { get; }
    }
}
