/*
 * Represents a database in the model as the owner of its schemas, created by
 * DatabaseDefinitionCollection for a scheme. TryFind resolves a schema name and then a table,
 * view, table set or subtable name within it, and returns false at the first level that misses.
 * The collection keeps databases in insertion order and does not deduplicate them.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Evmedex.Data.Modelling
{
    /// <summary>
    /// 数据库定义类
    /// </summary>
    public sealed class DatabaseDefinition
    {
        public DatabaseDefinition(DataScheme scheme, string id, string name, NameValueCollection properties = null, string comment = null)
        {
            this.Scheme = scheme;
            this.Id = id;
            this.Name = name;
            this.Comment = comment;
            // A missing property set becomes an empty collection, so Properties is never null.
            this.Properties = properties ?? new NameValueCollection();

            // Schemas is created with this database as its owner, and schemas created through that
            // collection's indexer or Add inherit it.
            this.Schemas = new SchemaDefinitionCollection(this);
        }

        public DataScheme Scheme { get; }
        public string Id { get; }
        public string Name { get; }
        public string Comment { get; internal set; }
        public NameValueCollection Properties { get; }

        public SchemaDefinitionCollection Schemas { get; }

        /// <summary>
        /// 尝试查找指定架构和表对象
        /// </summary>
        /// <param name="schemaName">架构名称</param>
        /// <param name="name">表名称</param>
        /// <param name="virtualTable">表定义</param>
        public bool TryFind(string schemaName, string name, out VirtualTableDefinition virtualTable)
        {
            SchemaDefinition schema;
            // TryGet is used instead of the Schemas indexer, which would create and insert an
            // empty schema for an unknown name.
            if (this.Schemas.TryGet(schemaName, out schema))
            {
                return schema.TryFind(name, out virtualTable);
            }
            virtualTable = null;
            return false;
        }
    }

    /// <summary>
    /// 数据库定义类集合
    /// </summary>
    public sealed class DatabaseDefinitionCollection : IReadOnlyCollection<DatabaseDefinition>
    {
        private readonly List<DatabaseDefinition> _List;

        public DatabaseDefinitionCollection(DataScheme scheme)
        {
            this.Scheme = scheme;
            _List = new List<DatabaseDefinition>();
        }

        public void Add(DatabaseDefinition database)
        {
            // Appends without checks; the same database or Id may appear more than once.
            _List.Add(database);
        }

        public DatabaseDefinition Add(string id, string name, NameValueCollection properties = null, string comment = null)
        {
            var database = new DatabaseDefinition(this.Scheme, id, name, properties, comment);
            this.Add(database);
            return database;
        }

        public DataScheme Scheme { get; }
        public int Count
        {
            get { return _List.Count; }
        }
        public IEnumerator<DatabaseDefinition> GetEnumerator()
        {
            return _List.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_List).GetEnumerator();
        }
    }
}
