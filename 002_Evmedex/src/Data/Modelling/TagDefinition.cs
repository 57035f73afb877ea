/*
 * Defines subtables of a table set and the collection that holds them. Each subtable carries typed
 * tag values and a case-insensitive bag of loosely typed properties. SubtableDefinitionCollection
 * keeps subtables sorted by Id, ignoring case. It registers each new subtable's Name in the
 * schema's name index, pointing at the parent table set, so looking that name up in the schema
 * yields the table set, not the subtable.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Evmedex.Data.Modelling
{
    /// <summary>
    /// 子表标识定义类
    /// </summary>
    public sealed class SubtableDefinition
    {
        public SubtableDefinition(TableSetDefinition tableSet, string id, string name, string comment)
        {
            this.TableSet = tableSet;
            this.Id = id;
            this.Name = name;
            this.Comment = comment;
            // TagValues starts empty with this subtable as its owner, so values added through it
            // record this subtable.
            this.TagValues = new TagValueCollection(this);
            // Property keys ignore case, so Region and region address the same entry.
            this.Properties = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
        }

        public TableSetDefinition TableSet { get; }
        public string Id { get; }
        public string Name { get; }
        public string Comment { get; }

        /// <summary>
        /// 强类型标签值集合
        /// </summary>
        public TagValueCollection TagValues { get; }

        /// <summary>
        /// 可空的弱类型标签值集合
        /// </summary>
        public NameValueCollection Properties { get; }
    }

    /// <summary>
    /// 子表标识定义类集合
    /// </summary>
    public sealed class SubtableDefinitionCollection : IReadOnlyCollection<SubtableDefinition>
    {
        private readonly List<SubtableDefinition> _List;

        public SubtableDefinitionCollection(TableSetDefinition tableSet)
        {
            this.TableSet = tableSet;
            _List = new List<SubtableDefinition>();
        }

        /// <summary>
        /// Binary search by Id with ordinal ignore-case comparison; on a miss, index is the
        /// insertion point.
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
        /// Each subtable with a new id touches the schema, registering the subtable name mapped to
        /// the parent table set.
        /// </summary>
        public void Add(SubtableDefinition subtable)
        {
            if (_List.Count == 0)
            {
                _List.Add(subtable);
                this.TableSet.Schema.AddTable(subtable.Name, this.TableSet);
            }
            else
            {
                int loc;
                if (this.Find(subtable.Id, out loc))
                {
                    // An Id match swaps only the list entry; the schema keeps the name registered
                    // by the first add.
                    _List[loc] = subtable;
                }
                else
                {
                    // Later subtables are name-indexed too, so the schema can find them by
                    // name.
                    this.TableSet.Schema.AddTable(subtable.Name, this.TableSet);
                    // Reached only after AddTable has succeeded, so a taken name throws before the
                    // list changes.
                    _List.Insert(loc, subtable);
                }
            }
        }

        /// <summary>
        /// Builds the subtable with this collection's table set as its parent before handing it to
        /// the ordered Add.
        /// </summary>
        public SubtableDefinition Add(string id, string name, string comment = null)
        {
            var table = new SubtableDefinition(this.TableSet, id, name, comment);
            this.Add(table);
            return table;
        }

        public TableSetDefinition TableSet { get; }

        public int Count
        {
            get { return _List.Count; }
        }
        public IEnumerator<SubtableDefinition> GetEnumerator()
        {
            return _List.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_List).GetEnumerator();
        }
    }
}
