/*
 * Keeps a table's column definitions in a list sorted by each column's numeric Index, so
 * enumeration runs in that order and lookups use binary search. Add either inserts at the position
 * Find reports or replaces the column that already holds that Index. The indexer looks columns up
 * by Index rather than by list position. The owning table is kept only as the parent passed to
 * columns that the second Add builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Evmedex.Data.Modelling
{
    /// <summary>
    /// 字段（Column）定义类集合
    /// </summary>
    public sealed class ColumnDefinitionCollection : IReadOnlyCollection<ColumnDefinition>
    {
        private readonly List<ColumnDefinition> _List;

        public ColumnDefinitionCollection(TableOrViewDefinition table)
        {
            this.Table = table;
            _List = new List<ColumnDefinition>();
        }

        /// <summary>
        /// Binary search over Index; on a miss, index is the insertion point that keeps the order.
        /// Example: Indexes 1, 3, 5 and cindex 4 give mid 1 (3 &lt; 4, so l = 2), then mid 2 (5
        /// &gt; 4, so h = 1), so index = 2.
        /// </summary>
        private bool Find(int cindex, out int index)
        {
            var l = 0;
            var h = _List.Count - 1;
            while (l <= h)
            {
                var mid = (l + h) >> 1;
                var c = _List[mid].Index.CompareTo(cindex);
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

        public void Add(ColumnDefinition column)
        {
            // An empty list takes the column directly; Find would report 0 here as well.
            if (_List.Count == 0)
            {
                _List.Add(column);
            }
            else
            {
                int loc;
                if (this.Find(column.Index, out loc))
                {
                    // One column per Index: a duplicate Index overwrites the earlier entry.
                    _List[loc] = column;
                }
                else
                {
                    _List.Insert(loc, column);
                }
            }
        }

        public ColumnDefinition Add(int index, string id, string name, string symbol, ColumnDataType dataType, string @default, string comment = null)
        {
            var column = new ColumnDefinition(this.Table, index, id, name, symbol, dataType, @default, comment);
            this.Add(column);
            return column;
        }

        public TableOrViewDefinition Table { get; }

        /// <summary>
        /// The key is the column's Index value, not its position; a miss yields the default value
        /// instead of throwing.
        /// </summary>
        public ColumnDefinition this[int id]
        {
            get
            {
                int index;
                if (this.Find(id, out index))
                {
                    return _List[index];
                }
                return default(ColumnDefinition);
            }
        }

        public int Count
        {
            get { return _List.Count; }
        }
        public IEnumerator<ColumnDefinition> GetEnumerator()
        {
            return _List.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_List).GetEnumerator();
        }
    }
}
