/*
 * Defines primary keys and relations for virtual tables. A primary key is an ordered list of
 * members, each pairing a column with a sort direction. The key takes its owning table from the
 * first member's column when it is constructed. A relation links a from-column array to a
 * to-column array under a name and a symbol. RelationDefinitionCollection checks the symbol and
 * both arrays when it builds a relation, then appends it in insertion order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Evmedex.Data.Modelling
{
    /// <summary>
    /// 主键成员定义类
    /// </summary>
    public sealed class PrimaryKeyMember
    {
        public PrimaryKeyMember(ColumnDefinition column, Ordering ordering = Ordering.Ascent)
        {
            this.Column = column;
            this.Ordering = ordering;
        }
        public ColumnDefinition Column { get; }
        public Ordering Ordering { get; }
    }

    /// <summary>
    /// 主键定义类
    /// </summary>
    public sealed class PrimaryKeyDefinition
    {
        private readonly List<PrimaryKeyMember> _Members;

        /// <summary>
        /// Wraps the member in a one-element array; the chained constructor reads its Column.Table,
        /// so a null member throws.
        /// </summary>
        public PrimaryKeyDefinition(string name, PrimaryKeyMember member, string comment)
            : this(name, new PrimaryKeyMember[] { member }, comment)
        {
        }
        public PrimaryKeyDefinition(string name, PrimaryKeyMember[] members, string comment)
        {
            // Table comes from the first member only; with no members it is null, and later
            // AddColumn calls do not set it.
            this.Table = members != null && members.Length > 0 ? members[0].Column.Table : null;
            this.Name = name;
            _Members = new List<PrimaryKeyMember>();
            if (members != null && members.Length > 0)
            {
                // Members keep the order they are passed in, and AddColumn appends after them.
                _Members.AddRange(members);
            }
            this.Comment = comment;
        }

        internal void AddColumn(ColumnDefinition column, Ordering ordering = Ordering.Ascent)
        {
            _Members.Add(new PrimaryKeyMember(column, ordering));
        }

        public TableOrViewDefinition Table { get; }
        public string Name { get; }
        /// <summary>
        /// Returns a fresh array on each read, so changing that array does not alter the key's
        /// members.
        /// </summary>
        public PrimaryKeyMember[] Members => _Members.ToArray();
        public string Comment { get; }
    }

    /// <summary>
    /// 关系定义类
    /// </summary>
    public sealed class RelationDefinition
    {
        /// <summary>
        /// 关系定义类构造函数
        /// </summary>
        public RelationDefinition(VirtualTableDefinition table, string name, string symbol, ColumnDefinition[] refsFrom, ColumnDefinition[] refsTo, string comment = null)
        {
            this.Table = table;
            this.Name = name;
            this.Symbol = symbol;
            this.ReferenceFrom = refsFrom;
            this.ReferenceTo = refsTo;
            this.Comment = comment;
        }

        public VirtualTableDefinition Table { get; }
        public string Name { get; }
        public string Symbol { get; }
        public ColumnDefinition[] ReferenceFrom { get; }
        public ColumnDefinition[] ReferenceTo { get; }
        public string Comment { get; internal set; }
    }

    /// <summary>
    /// 关系定义类集合
    /// </summary>
    public sealed class RelationDefinitionCollection : IReadOnlyCollection<RelationDefinition>
    {
        private readonly List<RelationDefinition> _List;

        public RelationDefinitionCollection(VirtualTableDefinition table)
        {
            this.Table = table;
            _List = new List<RelationDefinition>();
        }

        public void Add(RelationDefinition relation)
        {
            // Appends without deduplication; a relation added this way skips the checks made by
            // the other Add.
            _List.Add(relation);
        }
        public RelationDefinition Add(string name, string symbol, ColumnDefinition[] refsFrom, ColumnDefinition[] refsTo, string comment = null)
        {
            // Only the symbol and the two column arrays are checked; name and comment may be null,
            // and the arrays' lengths are not compared.
            if (string.IsNullOrEmpty(symbol))
            {
                throw new ArgumentException("符号不能为空", nameof(symbol));
            }
            if (refsFrom == null)
            {
                throw new ArgumentNullException(nameof(refsFrom));
            }
            if (refsTo == null)
            {
                throw new ArgumentNullException(nameof(refsTo));
            }
            var relation = new RelationDefinition(this.Table, name, symbol, refsFrom, refsTo, comment);
            this.Add(relation);
            return relation;
        }

        public VirtualTableDefinition Table { get; }

        public int Count
        {
            get { return _List.Count; }
        }
        public IEnumerator<RelationDefinition> GetEnumerator()
        {
            return _List.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_List).GetEnumerator();
        }
    }
}
