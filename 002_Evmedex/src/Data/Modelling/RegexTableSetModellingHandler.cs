/*
 * Gathers every table whose "schema.table" name matches a regular expression into one shared table
 * set, and adds each matching table as a subtable with tag values taken from the regex capture
 * groups. Tags are registered through AddTag, normally in the callback that runs before the
 * handler is added to the builder. The set and its tag definitions are created on the first match,
 * in that table's schema, and later matches in any schema join the same set. For example, the
 * pattern ^sales\.orders_(\d+)$ with a tag on group 1 turns table sales.orders_7 into a subtable
 * whose tag value is "7", parsed by the tag's data type.
 */
using System;
using System.Text.RegularExpressions;

namespace Evmedex.Data.Modelling
{
    internal sealed class RegexTableSetModellingHandler : TableModellingHandler, IRegexTableSetRuler
    {
        private readonly string _TableId;
        private readonly string _TableName;
        private readonly string _TableComment;
        private readonly string _TableSymbol;
        /// <summary>
        /// Matching is case-insensitive, and Singleline lets "." also match newlines.
        /// </summary>
        private readonly Regex _Regex;
        /// <summary>
        /// Keyed by tag name without regard to case, so two tags whose names differ only in case
        /// cannot both be added.
        /// </summary>
        private readonly TagInfoCollection _TagInfos;
        /// <summary>
        /// Null until the first match; after that it is reused for every match, so all matching
        /// tables end up in one set.
        /// </summary>
        private TableSetDefinition _TableSetDefinition;

        public RegexTableSetModellingHandler(string tableId, string tableName, string tableSymbol, string tableComment, string regexPattern)
        {
            _TableId = tableId;
            _TableName = tableName;
            _TableSymbol = tableSymbol;
            _TableComment = tableComment;
            _Regex = new Regex(regexPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
            _TagInfos = new TagInfoCollection();
        }

        /// <summary>
        /// Nothing to load: the tag rules come from AddTag and the values come from the table
        /// names.
        /// </summary>
        public override void Initialize(IModeler modeler, ISchemasLoader schemasLoader, ISQLSession session)
        {
            
        }

        public override bool Handle(ITableModellingContext context, out VirtualTableDefinition virtualTable)
        {
            virtualTable = null;
            // A null current schema interpolates as an empty string, so the input becomes
            // ".tablename".
            Match match = _Regex.Match($"{context.CurrentSchema?.Name}.{context.CurrentTableName}");
            if (match.Success)
            {
                if (_TableSetDefinition == null)
                {
                    // On the first match with no current schema, no set is created and an
                    // exception is thrown.
                    _TableSetDefinition = context.CurrentSchema?.TableSets.Add(_TableId, _TableName, _TableSymbol, _TableComment) ?? throw new Exception("");

                    foreach (ITagInfo tagInfo in _TagInfos)
                    {
                        // Tag types are resolved once, when the set is created; a string-typed tag
                        // the modeler cannot resolve throws InvalidOperationException here.
                        DataType tagType = tagInfo.GetTagType(context.CurrentDatabase.Scheme.Modeler);
                        _TableSetDefinition.Tags.Add(tagInfo.Name, tagInfo.Name, tagType, tagInfo.Comment);
                    }
                }
                SubtableDefinition subtable = _TableSetDefinition.Subtables.Add(context.CurrentTableId, context.CurrentTableName, context.CurrentTableComment);
                // The loop walks the set's tags and looks up each tag's rule by name to find its
                // capture group number.
                for (int i = 0; i < _TableSetDefinition.Tags.Count; i++)
                {
                    TagDefinition tag = _TableSetDefinition.Tags[i];
                    ITagInfo tagInfo = _TagInfos[tag.Name];
                    // A group number that the pattern does not define yields a group that did not
                    // succeed, so the tag gets a null value instead of an error.
                    Group group = match.Groups[tagInfo.Index];
                    if (group.Success)
                    {
                        // The captured text is converted by the tag's data type; text that does
                        // not convert aborts modelling of this table with InvalidCastException.
                        if (tag.DataType.TryParseValue(group.Value, out object tagValue))
                        {
                            subtable.TagValues.Add(tag, tagValue);
                        }
                        else
                        {
                            throw new InvalidCastException($"无效的{tag.DataType}类型标签值：{group.Value}");
                        }
                    }
                    else
                    {
                        // An optional group that took no part in the match leaves this tag null
                        // for this subtable.
                        subtable.TagValues.Add(tag, null);
                    }
                }
                // Every matching table returns the same shared set rather than a table definition
                // of its own.
                virtualTable = _TableSetDefinition;
                return true;
            }
            // No match: the output stays null and the next handler in the chain is tried.
            return false;
        }

        public IRegexTableSetRuler AddTag(int groupIndex, string tagName, DataType tagType, string tagComment = null)
        {
            // Returns the same handler so several tags can be chained inside the setup callback.
            this._TagInfos.Add(new TagInfo(groupIndex, tagName, tagType, tagComment));
            return this;
        }

        public IRegexTableSetRuler AddTag(int groupIndex, string tagName, string tagType, int? size = null, int? scale = null, bool isNullable = true, string tagComment = null)
        {
            // The type is kept as a name and resolved by the modeler only when the set is first
            // created.
            this._TagInfos.Add(new LazyTagInfo(groupIndex, tagName, tagType, size, scale, isNullable, tagComment));
            return this;
        }
    }
}
