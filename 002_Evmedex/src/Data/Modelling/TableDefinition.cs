/*
 * Defines the table side of the model: VirtualTableDefinition adds a primary key and a relation
 * collection to TableOrViewDefinition, and TableDefinition is its plain concrete form.
 * TableDefinitionCollection keeps a schema's tables sorted by Id, ignoring case. It also mirrors
 * each table's Name into the schema's shared name index. A table's Id therefore orders and finds
 * it in this collection, while its Name must be unique across the schema.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Evmedex.Data.Modelling
{
    /// <summary>
    /// 虚拟表定义的基类
    /// </summary>
    public abstract class VirtualTableDefinition : TableOrViewDefinition
    {
        protected VirtualTableDefinition(SchemaDefinition schema, string id, string name, string symbol, string comment)
            : base(schema, id, name, symbol, comment)
        {
            // Relations is created for each table with this table as its owner, so relations built
            // through it point back here.
            this.Relations = new RelationDefinitionCollection(this);
        }

        /// <summary>
        /// Starts null until code in this assembly assigns it, since the setter is internal.
        /// </summary>
        public PrimaryKeyDefinition PrimaryKey { get; internal set; }
        public RelationDefinitionCollection Relations { get; }
    }

    public class TableDefinition : VirtualTableDefinition
    {
        public TableDefinition(SchemaDefinition schema, string id, string name, string symbol, string comment)
            : base(schema, id, name, symbol, comment)
        {
        }
    }

    /// <summary>
    /// 表定义类集合
    /// </summary>
    public sealed class TableDefinitionCollection : IReadOnlyCollection<TableDefinition>
    {
        private readonly List<TableDefinition> _List;

        public TableDefinitionCollection(SchemaDefinition schema)
        {
            this.Schema = schema;
            _List = new List<TableDefinition>();
        }

        /// <summary>
        /// Binary search by Id with ordinal ignore-case comparison, so T1 and t1 are the same table
        /// here.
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

        /// <summary>
        /// On an Id match the table replaces the list entry and its name in the schema index.
        /// </summary>
        public void Add(TableDefinition table)
        {
            if (_List.Count == 0)
            {
                _List.Add(table);
                this.Schema.AddTable(table.Name, table);
            }
            else
            {
                int loc;
                if (this.Find(table.Id, out loc))
                {
                    // The old name is dropped before the new one is registered, so a renamed table
                    // frees its previous name. If the new name belongs to another object, AddTable
                    // throws after that removal and the list keeps the old entry.
                    this.Schema.RemoveTable(_List[loc].Name);
                    this.Schema.AddTable(table.Name, table);
                    _List[loc] = table;
                }
                else
                {
                    // The table enters the list before its name is registered; if AddTable throws
                    // on a taken name, the table stays in the list without a name entry.
                    _List.Insert(loc, table);
                    this.Schema.AddTable(table.Name, table);
                }
            }
        }

        public TableDefinition Add(string id, string name, string symbol, string comment)
        {
            var table = new TableDefinition(this.Schema, id, name, symbol, comment);
            this.Add(table);
            return table;
        }

        public SchemaDefinition Schema { get; }

        /// <summary>
        /// Looks up by Id, not Name; a miss yields null.
        /// </summary>
        public TableDefinition this[string id]
        {
            get
            {
                int index;
                if (this.Find(id, out index))
                {
                    return _List[index];
                }
                return default(TableDefinition);
            }
        }

        public int Count
        {
            get { return _List.Count; }
        }
        public IEnumerator<TableDefinition> GetEnumerator()
        {
            return _List.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_List).GetEnumerator();
        }
    }
}
