/*
 * Defines the tags of a table set and the values a subtable gives them. TagDefinitionCollection
 * keeps tag definitions sorted by Name, ignoring case, so a name is unique within the table set
 * and adding the same name again replaces the earlier tag. TagValueCollection keeps one TagValue
 * per tag name for a subtable, sorted and keyed by the name of the value's Tag. A TagValue ties
 * together a subtable, a tag definition and an untyped value. The collection's Add fills in the
 * subtable from its owner, while the caller supplies the tag and the value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Evmedex.Data.Modelling
{
    /// <summary>
    /// 标签定义类
    /// </summary>
    public sealed class TagDefinition
    {
        public TagDefinition(TableSetDefinition tableSet, string name, string symbol, DataType dataType, string comment = null)
        {
            this.TableSet = tableSet;
            this.Name = name;
            this.Symbol = symbol;
            this.DataType = dataType;
            this.Comment = comment;
        }

        public TableSetDefinition TableSet { get; }
        public string Name { get; }
        public string Symbol { get; }
        public DataType DataType { get; }
        /// <summary>
        /// Comment can be changed by code in this assembly; the other properties are fixed at
        /// construction.
        /// </summary>
        public string Comment { get; internal set; }
    }

    /// <summary>
    /// 数据表集标签定义类集合
    /// </summary>
    public sealed class TagDefinitionCollection : IReadOnlyCollection<TagDefinition>
    {
        private readonly List<TagDefinition> _List;

        public TagDefinitionCollection(TableSetDefinition tableSet)
        {
            this.TableSet = tableSet;
            _List = new List<TagDefinition>();
        }

        /// <summary>
        /// Binary search by Name with ordinal ignore-case comparison; on a miss, index is the slot
        /// that keeps the order.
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

        public void Add(TagDefinition tag)
        {
            if (_List.Count == 0)
            {
                _List.Add(tag);
            }
            else
            {
                int loc;
                // An existing name is overwritten regardless of case, so a tag named Color
                // replaces one named color.
                if (this.Find(tag.Name, out loc))
                {
                    _List[loc] = tag;
                }
                else
                {
                    _List.Insert(loc, tag);
                }
            }
        }

        public TagDefinition Add(string name, string symbol, DataType dataType, string comment = null)
        {
            var tag = new TagDefinition(this.TableSet, name, symbol, dataType, comment);
            this.Add(tag);
            return tag;
        }

        public TableSetDefinition TableSet { get; }

        /// <summary>
        /// Keyed by tag name, ignoring case; a miss yields null.
        /// </summary>
        public TagDefinition this[string name]
        {
            get
            {
                int index;
                if (this.Find(name, out index))
                {
                    return _List[index];
                }
                return default(TagDefinition);
            }
        }

        /// <summary>
        /// Position follows sorted Name order, not order of addition: after adding b then a,
        /// this[0] is a. An index outside 0..Count-1 throws ArgumentOutOfRangeException from the
        /// list.
        /// </summary>
        public TagDefinition this[int index]
        {
            get
            {
                return _List[index];
            }
        }

        public int Count
        {
            get { return _List.Count; }
        }
        public IEnumerator<TagDefinition> GetEnumerator()
        {
            return _List.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_List).GetEnumerator();
        }
    }

    /// <summary>
    /// 标签值类
    /// </summary>
    public sealed class TagValue
    {
        public TagValue(SubtableDefinition subtable, TagDefinition tag, object value)
        {
            this.Subtable = subtable;
            this.Tag = tag;
            this.Value = value;
        }

        public SubtableDefinition Subtable { get; }
        public TagDefinition Tag { get; }
        /// <summary>
        /// Kept as the object passed in, with no conversion in this class.
        /// </summary>
        public object Value { get; }
    }

    /// <summary>
    /// 数据表集标签值类集合
    /// </summary>
    public sealed class TagValueCollection : IReadOnlyCollection<TagValue>
    {
        private readonly List<TagValue> _List;

        public TagValueCollection(SubtableDefinition subtable)
        {
            this.Subtable = subtable;
            _List = new List<TagValue>();
        }

        /// <summary>
        /// Binary search on the stored value's Tag.Name, ignoring case; the key is the tag's name,
        /// not the value.
        /// </summary>
        private bool Find(string name, out int index)
        {
            var l = 0;
            var h = _List.Count - 1;
            while (l <= h)
            {
                var mid = (l + h) >> 1;
                var c = string.Compare(_List[mid].Tag.Name, name, StringComparison.OrdinalIgnoreCase);
                if (c == 0)
                {
                    index = mid;
                    return true;
                }
                if(c < 0)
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

        public void Add(TagValue tagValue)
        {
            // The first value is appended without reading its Tag; later adds read Tag.Name
            // through Find.
            if (_List.Count == 0)
            {
                _List.Add(tagValue);
            }
            else
            {
                int loc;
                if (this.Find(tagValue.Tag.Name, out loc))
                {
                    // A second value for a tag of the same name replaces the first, so a subtable
                    // holds at most one value per tag name.
                    _List[loc] = tagValue;
                }
                else
                {
                    _List.Insert(loc, tagValue);
                }
            }
        }

        /// <summary>
        /// Binds the value to this collection's subtable; the tag is used exactly as passed.
        /// </summary>
        public TagValue Add(TagDefinition tag, object value)
        {
            var tagValue = new TagValue(this.Subtable, tag, value);
            this.Add(tagValue);
            return tagValue;
        }

        public SubtableDefinition Subtable { get; }

        public int Count
        {
            get { return _List.Count; }
        }
        public IEnumerator<TagValue> GetEnumerator()
        {
            return _List.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_List).GetEnumerator();
        }
    }
}
