/*
 * Builds a table set from the rows of a SQL query supplied by the caller. Initialize runs the
 * query once and stores one record per row, holding the subtable name, an optional comment and the
 * tag values read from registered column positions, keyed by "schema.name" when the row name has a
 * schema prefix. Handle creates the table set on its first call, in the schema named by the first
 * prefixed row when that schema exists and otherwise in the current schema. It then adds a
 * subtable for each table whose "schema.table" appears among the records. Tag columns must be
 * registered before Initialize, and Initialize must run before Handle, or no record matches.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;

namespace Evmedex.Data.Modelling
{
    internal sealed class UsageTableSetModellingHandler : TableModellingHandler, IUsageTableSetRuler
    {
        private readonly string _TableId;
        private readonly string _TableName;
        private readonly string _TableComment;
        private readonly string _UsageTable;
        private readonly string _TableSymbol;
        private readonly int _TableNameColumnIndex;
        /// <summary>
        /// -1 means the query has no comment column and subtables get no comment.
        /// </summary>
        private readonly int _TableCommentColumnIndex;
        /// <summary>
        /// The position in this list is the position of each value in a record's tag value array.
        /// </summary>
        private readonly IList<ITagColumnInfo> _TagColumnInfos;
        /// <summary>
        /// Keys are "schema.name", or the bare name when a row has no prefix, matched without
        /// regard to case.
        /// </summary>
        private readonly IDictionary<string, SubtableRecord> _SubtableRecords;
        /// <summary>
        /// The first non-empty schema prefix seen in the query rows; it picks the schema that owns
        /// the table set.
        /// </summary>
        private string _SchemaName;
        /// <summary>
        /// Created on the first Handle call, even when that call's table is not among the records.
        /// </summary>
        private TableSetDefinition _TableSetDefinition;

        public UsageTableSetModellingHandler(string tableId, string tableName, string tableSymbol, string tableComment, string usageTable, int tableNameColumnIndex, int tableCommentColumnIndex = -1)
        {
            _TableId = tableId;
            _TableName = tableName;
            _TableSymbol = tableSymbol;
            _TableComment = tableComment;
            _UsageTable = usageTable;
            _TagColumnInfos = new List<ITagColumnInfo>();
            _SubtableRecords = new Dictionary<string, SubtableRecord>(StringComparer.OrdinalIgnoreCase);
            _TableNameColumnIndex = tableNameColumnIndex;
            _TableCommentColumnIndex = tableCommentColumnIndex;
        }

        public override void Initialize(IModeler modeler, ISchemasLoader schemasLoader, ISQLSession session)
        {
            // Trailing semicolons are trimmed so the query can be nested; for example "SELECT x;"
            // becomes "SELECT * FROM (SELECT x) AS a;".
            string sql = $@"SELECT * FROM ({_UsageTable.TrimEnd(';')}) AS a;";
            // The asynchronous read is waited on, so Initialize returns only after all rows are
            // loaded.
            var reader = session.NewExecutor(sql).ReadAsync(r =>
            {
                string name = r.GetString(_TableNameColumnIndex);
                string comment = null;
                if (_TableCommentColumnIndex >= 0)
                {
                    comment = r.GetNullableString(_TableCommentColumnIndex);
                }
                // Sized by the tag columns registered so far; a DBNull column leaves its slot
                // null.
                object[] tagValues = new object[_TagColumnInfos.Count];
                for (int i = 0; i < _TagColumnInfos.Count; i++)
                {
                    ITagColumnInfo tagColumnInfo = _TagColumnInfos[i];
                    int columnIndex = tagColumnInfo.ColumnIndex;
                    if (!r.IsDBNull(columnIndex))
                    {
                        // Each value is read by the accessor of the tag's type; for a string-typed
                        // tag the type is resolved again for every row.
                        tagValues[i] = tagColumnInfo.GetTagType(modeler).Accessor.Read(r, columnIndex);
                    }
                }

                string schemaName = null;
                // Only the first dot splits, so "sales.orders.v2" gives schema "sales" and name
                // "orders.v2", while a name without a dot keeps a null schema.
                string[] nameParts = name.Split(['.'], 2);
                if(nameParts.Length == 2)
                {
                    schemaName = nameParts[0];
                    name = nameParts[1];
                }

                return new
                {
                    SubtableSchema = schemaName,
                    SubtableName = name,
                    SubtableComment = comment,
                    TagValues = tagValues
                };
            }, CancellationToken.None).GetAwaiter().GetResult();

            // An empty result adds no records and leaves _SchemaName null.
            if(reader.Count > 0)
            {
                string schemaName = null;
                foreach(var tableInfo in reader)
                {
                    if(!string.IsNullOrEmpty(tableInfo.SubtableSchema))
                    {
                        // Only the first prefix is kept; later rows in other schemas do not change
                        // the owning schema.
                        if(schemaName == null)
                        {
                            schemaName = tableInfo.SubtableSchema;
                        }
                    }
                    SubtableRecord subtableRecord = new SubtableRecord(tableInfo.SubtableName, tableInfo.SubtableComment, tableInfo.TagValues);
                    // Two rows with the same key, in any case, make Dictionary.Add throw
                    // ArgumentException.
                    _SubtableRecords.Add(string.IsNullOrEmpty(tableInfo.SubtableSchema) ? tableInfo.SubtableName : $"{tableInfo.SubtableSchema}.{tableInfo.SubtableName}", subtableRecord);
                }
                if(schemaName != null)
                {
                    _SchemaName = schemaName;
                }
            }
        }

        public override bool Handle(ITableModellingContext context, out VirtualTableDefinition virtualTable)
        {
            // The set is created only once; every later call reuses it.
            if (_TableSetDefinition == null)
            {
                // Defaults to the current schema; this requires a current schema on the first
                // call.
                TableSetDefinitionCollection tableSetDefinitions = context.CurrentSchema.TableSets;
                if (!string.IsNullOrEmpty(_SchemaName))
                {
                    // If the named schema is not in the database, the set stays in the current
                    // schema.
                    if (context.CurrentDatabase.Schemas.TryGet(_SchemaName, out SchemaDefinition targetSchema))
                    {
                        tableSetDefinitions = targetSchema.TableSets;
                    }
                }
                _TableSetDefinition = tableSetDefinitions.Add(_TableId, _TableName, _TableSymbol, _TableComment);

                foreach (ITagColumnInfo tagColumnInfo in _TagColumnInfos)
                {
                    // Tag definitions are added in the order the tag columns were registered.
                    _TableSetDefinition.Tags.Add(tagColumnInfo.TagName, tagColumnInfo.TagName, tagColumnInfo.GetTagType(context.CurrentDatabase.Scheme.Modeler), tagColumnInfo.TagComment);
                }
            }

            virtualTable = null;
            // The lookup key always has the "schema.table" form, built from the current schema.
            string tableName = $"{context.CurrentSchema.Name}.{context.CurrentTableName}";

            if (_SubtableRecords.ContainsKey(tableName))
            {
                SubtableRecord subtableRecord = _SubtableRecords[tableName];
                // The subtable keeps the name from the query without its schema prefix, and the
                // table id from the context.
                SubtableDefinition subtable = _TableSetDefinition.Subtables.Add(context.CurrentTableId, subtableRecord.Name, subtableRecord.Comment);
                // Tag values are kept in the order the tag columns were registered, and the set's
                // tags sorted by name, so each tag is found by its column's name.
                for (int i = 0; i < _TableSetDefinition.Tags.Count; i++)
                {
                    TagDefinition tag = _TableSetDefinition.Tags[_TagColumnInfos[i].TagName];
                    // A value that was DBNull in the query is added as a null tag value.
                    subtable.TagValues.Add(tag, subtableRecord.TagValues[i]);
                }
                virtualTable = _TableSetDefinition;
                return true;
            }
            // Tables not listed by the query return false with a null output, so later handlers
            // decide.
            return false;
        }

        public IUsageTableSetRuler AddTagColumn(int columnIndex, string tagName, DataType tagType, string tagComment)
        {
            // Must be called before Initialize; AddUsageTableSet does this in the setup callback
            // before the handler is registered.
            _TagColumnInfos.Add(new TagColumnInfo(columnIndex, tagName, tagType, tagComment));
            return this;
        }

        public IUsageTableSetRuler AddTagColumn(int columnIndex, string tagName, string tagType, int? size, int? scale, bool isNullable, string tagComment)
        {
            // The type name is resolved by the modeler when rows are read and when the tag
            // definitions are created.
            _TagColumnInfos.Add(new LazyTagColumnInfo(columnIndex, tagName, tagType, size, scale, isNullable, tagComment));
            return this;
        }

    }
}
