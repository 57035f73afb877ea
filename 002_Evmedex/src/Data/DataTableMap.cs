using System;

namespace Evmedex.Data
{
    /// <summary>
    /// 数据表映射。
    /// </summary>
    public abstract class DataTableMap
    {
        /// <summary>
        /// 构建一个数据表映射的实例。
        /// </summary>
        /// <param name="name">映射名称。</param>
        /// <param name="comment">备注。</param>
        protected DataTableMap(String schema, String name, Type entity, String comment = null)
        {
            // SchemaName is whatever name the owning group has, whether that group is a schema, a
            // database or a server.
            SchemaName = schema;
            TableName = name;
            Entity = entity;
            Comment = comment;
            // Columns is empty by default and has no setter. Subclasses override the virtual
            // getter to expose their columns.
            Columns = Array.Empty<DataColumnMap>();
        }

        /// <summary>
        /// 获取模式（即架构、空间，Schame）名称。
        /// </summary>
        public String SchemaName { get; }

        /// <summary>
        /// 获取数据表名称。
        /// </summary>
        public String TableName { get; }

        /// <summary>
        /// 获取表对应的实体类型。
        /// </summary>
        public Type Entity { get; }

        /// <summary>
        /// 获取备注。
        /// </summary>
        public String Comment { get; }

        /// <summary>
        /// 获取所有的列集合。
        /// </summary>
        public virtual DataColumnMap[] Columns { get; }
    }

    /// <summary>
    /// 数据表类型映射。
    /// </summary>
    /// <typeparam name="T">映射强类型。</typeparam>
    public class DataTableMap<T, TC> : DataTableMap where TC : DataTableGroup
    {
        /// <summary>
        /// 构建一个数据表类型映射的实例。
        /// </summary>
        /// <param name="owner">表所在数据架构。</param>
        /// <param name="name">映射名称。</param>
        /// <param name="comment">备注。</param>
        protected DataTableMap(TC owner, String name, String comment) : base(owner.Name, name, typeof(T), comment)
        {
            // owner.Name has already been read in the base call, so a null owner fails before this
            // line.
            Owner = owner;
            // KeyColumns is empty unless overridden. An override lists keys with the highest
            // priority first.
            KeyColumns = Array.Empty<DataColumnMap>();
        }

        /// <summary>
        /// 获取所属的数据表集合。
        /// </summary>
        public TC Owner { get; }

        /// <summary>
        /// 映射的表键列。
        /// </summary>
        /// <returns>按多个多列组合键中优先级降序排列。</returns>
        public virtual DataColumnMap[] KeyColumns { get; }
    }

    /// <summary>
    /// 数据视图类型映射。
    /// </summary>
    /// <typeparam name="T">映射强类型。</typeparam>
    public class DataViewMap<T, TC> : DataTableMap where TC : DataTableGroup
    {
        /// <summary>
        /// 构建一个数据表类型映射的实例。
        /// </summary>
        /// <param name="owner">视图所在数据架构。</param>
        /// <param name="name">映射名称。</param>
        /// <param name="comment">备注。</param>
        public DataViewMap(TC owner, String name, String comment = null) : base(owner.Name, name, typeof(T), comment)
        {
            // A view map holds no key columns, only its owner.
            Owner = owner;
        }

        /// <summary>
        /// 获取所属的数据表集合。
        /// </summary>
        public TC Owner { get; }
    }

    /// <summary>
    /// 数据分组数据类型映射。
    /// </summary>
    public class DataTableSetMap<T, TC> : DataTableMap<T, TC> where TC : DataTableGroup
    {
        /// <summary>
        /// 构建一个数据表类型映射的实例。
        /// </summary>
        /// <param name="owner">表所在数据架构。</param>
        /// <param name="name">映射名称。</param>
        /// <param name="comment">备注。</param>
        public DataTableSetMap(TC owner, String name, String comment) : base(owner, name, comment)
        {
            // Tags is empty unless a subclass overrides the getter.
            Tags = Array.Empty<DataColumnMap>();
        }

        /// <summary>
        /// 获取标签字段集合。
        /// </summary>
        public virtual DataColumnMap[] Tags { get; }
    }
}
