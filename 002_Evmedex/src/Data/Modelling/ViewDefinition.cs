/*
 * Defines views as virtual tables with a script and a materialized flag, and a per-schema
 * collection that keeps them sorted by Id, ignoring case. Like tables, views register their Name
 * in the schema's shared name index. A view therefore cannot share a name with a table, table set
 * or subtable of the same schema, and DatabaseDefinition.TryFind can return a view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Evmedex.Data.Modelling
{
    /// <summary>
    /// 数据视图定义类
    /// </summary>
    public sealed class ViewDefinition : VirtualTableDefinition
    {
        public ViewDefinition(SchemaDefinition schema, string id, string name, string symbol, string script, bool isMaterialized, string comment)
            : base(schema, id, name, symbol, comment)
        {
            // Script and IsMaterialized are kept as given and are read-only afterwards.
            this.Script = script;
            this.IsMaterialized = isMaterialized;
        }

        public string Script { get; }
        public bool IsMaterialized { get; }
    }

    /// <summary>
    /// 数据视图定义类集合
    /// </summary>
    public sealed class ViewDefinitionCollection : IReadOnlyCollection<ViewDefinition>
    {
        private readonly List<ViewDefinition> _List;

        public ViewDefinitionCollection(SchemaDefinition schema)
        {
            this.Schema = schema;
            _List = new List<ViewDefinition>();
        }

        /// <summary>
        /// Binary search by Id with ordinal ignore-case comparison; on a miss, index is the slot
        /// that keeps the list sorted.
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
        /// Same rules as tables: sorted by Id, and replaced in the list and in the schema's name
        /// index on an Id match.
        /// </summary>
        public void Add(ViewDefinition view)
        {
            if (_List.Count == 0)
            {
                _List.Add(view);
                this.Schema.AddTable(view.Name, view);
            }
            else
            {
                int loc;
                if (this.Find(view.Id, out loc))
                {
                    // Frees the old name first, so a view can be renamed under the same Id. If the
                    // new name is taken, AddTable throws after the removal and the old list entry
                    // stays.
                    this.Schema.RemoveTable(_List[loc].Name);
                    this.Schema.AddTable(view.Name, view);
                    _List[loc] = view;
                }
                else
                {
                    // Inserted before its name is registered, so a name clash throws with the view
                    // already in the list.
                    _List.Insert(loc, view);
                    this.Schema.AddTable(view.Name, view);
                }
            }
        }

        public ViewDefinition Add(string id, string name, string symbol, string script, bool isMaterialized, string comment)
        {
            var view = new ViewDefinition(this.Schema, id, name, symbol, script, isMaterialized, comment);
            this.Add(view);
            return view;
        }

        public SchemaDefinition Schema { get; }

        /// <summary>
        /// Looks up by Id rather than Name; a miss returns null.
        /// </summary>
        public ViewDefinition this[string id]
        {
            get
            {
                int index;
                if (this.Find(id, out index))
                {
                    return _List[index];
                }
                return null;
            }
        }

        public int Count
        {
            get { return _List.Count; }
        }
        public IEnumerator<ViewDefinition> GetEnumerator()
        {
            return _List.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_List).GetEnumerator();
        }
    }
}
