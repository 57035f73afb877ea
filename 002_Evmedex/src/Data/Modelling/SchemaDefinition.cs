/*
 * Models a schema that owns separate collections of tables, views and table sets, plus one
 * case-insensitive name index shared by all of them. The collections register each object's Name
 * through AddTable, and subtables register their names against their table set, so a name can
 * appear only once across these kinds within a schema. TryFind reads that index;
 * DatabaseDefinition.TryFind calls it after SchemaDefinitionCollection.TryGet resolves the schema.
 * SchemaDefinitionCollection keeps schemas sorted by Name, ignoring case, and its indexer creates
 * a missing schema on first access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Evmedex.Data.Modelling
{
    /// <summary>
    /// 架构或命名空间定义类
    /// </summary>
    public sealed class SchemaDefinition
    {
        /// <summary>
        /// Maps a name to the table, view or table set it resolves to; entries are added and
        /// removed only through AddTable and RemoveTable.
        /// </summary>
        private readonly IDictionary<string, VirtualTableDefinition> _Tables;

        public SchemaDefinition(DatabaseDefinition database, string id, string name, string comment = null)
        {
            this.Database = database;
            this.Id = id;
            this.Name = name;
            this.Comment = comment;

            this.Tables = new TableDefinitionCollection(this);
            this.Views = new ViewDefinitionCollection(this);
            this.TableSets = new TableSetDefinitionCollection(this);
            
            _Tables = new Dictionary<string, VirtualTableDefinition>(StringComparer.OrdinalIgnoreCase); // 大小写不敏感，"dbo" == "Dbo"
        }

        public DatabaseDefinition Database { get; }
        public string Id { get; }
        public string Name { get; }
        public string Comment { get; internal set; }

        public TableDefinitionCollection Tables { get; }
        public ViewDefinitionCollection Views { get; }
        public TableSetDefinitionCollection TableSets { get; }

        internal void AddTable(string name, VirtualTableDefinition table)
        {
            // A name already used by any table, view, table set or subtable in this schema is
            // rejected, for example a view named like an existing table.
            if (_Tables.ContainsKey(name))
            {
                throw new InvalidOperationException($"表名{name}在架构{this.Name}中已存在。");
            }
            _Tables.Add(name, table);
        }

        /// <summary>
        /// A name that is not present is ignored; Dictionary.Remove then returns false.
        /// </summary>
        internal void RemoveTable(string name) => _Tables.Remove(name);

        internal bool TryFind(string name, out VirtualTableDefinition virtualTable)
        {
            if(_Tables.ContainsKey(name))
            {
                virtualTable = _Tables[name];
                return true;
            }
            virtualTable = null;
            return false;
        }
    }

    /// <summary>
    /// 架构定义类集合
    /// </summary>
    public sealed class SchemaDefinitionCollection : IReadOnlyCollection<SchemaDefinition>
    {
        private readonly List<SchemaDefinition> _List;

        public SchemaDefinitionCollection(DatabaseDefinition database)
        {
            this.Database = database;
            _List = new List<SchemaDefinition>();
        }

        /// <summary>
        /// Binary search by Name with ordinal ignore-case comparison; on a miss, index is the
        /// insertion point.
        /// </summary>
        private bool Find(string name, out int index)
        {
            var l = 0;
            var h = _List.Count - 1;
            while (l <= h)
            {
                var mid = (l + h) >> 1;
                var c = string.Compare(_List[mid].Name, name, StringComparison.OrdinalIgnoreCase);
                if (c == 0)
                {
                    index = mid;
                    return true;
                }
                if (c < 0)
                {
                    l = mid + 1;
                }
                else
                {
                    h = mid - 1;
                }
            }
            index = l;
            return false;
        }

        public void Add(SchemaDefinition schema)
        {
            if (_List.Count == 0)
            {
                _List.Add(schema);
            }
            else
            {
                int loc;
                if (this.Find(schema.Name, out loc))
                {
                    // A schema whose name matches, ignoring case, replaces the existing one.
                    _List[loc] = schema;
                }
                else
                {
                    _List.Insert(loc, schema);
                }
            }
        }

        public SchemaDefinition Add(string id, string name, string comment = null)
        {
            var schema = new SchemaDefinition(this.Database, id, name, comment);
            this.Add(schema);
            return schema;
        }

        public DatabaseDefinition Database { get; }

        public SchemaDefinition this[string name]
        {
            get
            {
                int index;
                if (this.Find(name, out index))
                {
                    return _List[index];
                }
                // Get-or-create: a missing name produces a schema whose Id and Name are both that
                // name, inserted at the slot Find reported. Example: with dbo and sales present,
                // reading this["Public"] compares above dbo and below sales, so the new schema
                // lands at index 1.
                var schema = new SchemaDefinition(this.Database, name, name);
                _List.Insert(index, schema);
                return schema;
            }
        }

        /// <summary>
        /// Unlike the indexer, a miss leaves the list unchanged and returns null through schema.
        /// </summary>
        public bool TryGet(string name, out SchemaDefinition schema)
        {
            int i;
            if (this.Find(name, out i))
            {
                schema = _List[i];
                return true;
            }
            schema = null;
            return false;
        }
        public int Count
        {
            get { return _List.Count; }
        }
        public IEnumerator<SchemaDefinition> GetEnumerator()
        {
            return _List.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_List).GetEnumerator();
        }
    }
}
