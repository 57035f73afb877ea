/*
 * Defines table sets: tables that carry tag definitions and a set of subtables, each subtable
 * holding values for those tags. TableSetDefinitionCollection keeps a schema's table sets sorted
 * by Id, ignoring case, apart from its ordinary tables. It still registers their names in the same
 * schema name index through AddTable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Evmedex.Data.Modelling
{
    /// <summary>
    /// 表集（超级表）定义类
    /// </summary>
    public sealed class TableSetDefinition : TableDefinition
    {
        public TableSetDefinition(SchemaDefinition schema, string id, string name, string symbol, string comment)
            : base(schema, id, name, symbol, comment)
        {
            // Both child collections take this table set as owner; subtables added later register
            // their own names in the schema, mapped to this table set.
            this.Tags = new TagDefinitionCollection(this);
            this.Subtables = new SubtableDefinitionCollection(this);
        }

        /// <summary>
        /// 强类型标签列定义集合
        /// </summary>
        public TagDefinitionCollection Tags { get; }

        /// <summary>
        /// 子表定义集合
        /// </summary>
        public SubtableDefinitionCollection Subtables { get; }
    }

    /// <summary>
    /// 数据表集定义类集合
    /// </summary>
    public sealed class TableSetDefinitionCollection : IReadOnlyCollection<TableSetDefinition>
    {
        private readonly List<TableSetDefinition> _List;

        public TableSetDefinitionCollection(SchemaDefinition schema)
        {
            this.Schema = schema;
            _List = new List<TableSetDefinition>();
        }

        /// <summary>
        /// Binary search by Id, ignoring case; on a miss, index is the position that keeps the list
        /// sorted.
        /// </summary>
        private bool Find(string id, out int index)
        {
            var l = 0;
            var h = _List.Count - 1;
            while (l <= h)
            {
                var mid = (l + h) >> 1;
                var c = string.Compare(_List[mid].Id, id, StringComparison.OrdinalIgnoreCase);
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

        public void Add(TableSetDefinition tableSet)
        {
            if (_List.Count == 0)
            {
                _List.Add(tableSet);
                // The name goes into the shared schema index, so it may not clash with any table,
                // view or subtable name there.
                this.Schema.AddTable(tableSet.Name, tableSet);
            }
            else
            {
                int loc;
                if (this.Find(tableSet.Id, out loc))
                {
                    // An Id match only swaps the list entry; the schema index keeps the name and
                    // object registered by the earlier add.
                    _List[loc] = tableSet;
                }
                else
                {
                    // Inserted before the name is registered, so a name clash throws with the
                    // table set already in the list.
                    _List.Insert(loc, tableSet);
                    this.Schema.AddTable(tableSet.Name, tableSet);
                }
            }
        }

        public TableSetDefinition Add(string id, string name, string symbol, string comment)
        {
            var table = new TableSetDefinition(this.Schema, id, name, symbol, comment);
            this.Add(table);
            return table;
        }

        public SchemaDefinition Schema { get; }

        /// <summary>
        /// Looks up by Id; a miss yields null.
        /// </summary>
        public TableSetDefinition this[string id]
        {
            get
            {
                int index;
                if (this.Find(id, out index))
                {
                    return _List[index];
                }
                return default(TableSetDefinition);
            }
        }

        public int Count
        {
            get { return _List.Count; }
        }
        public IEnumerator<TableSetDefinition> GetEnumerator()
        {
            return _List.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_List).GetEnumerator();
        }
    }
}
