/*
 * Gathers the tables listed by a caller-supplied query into one table set with per-subtable tag
 * values. Tag columns are declared first through AddTagColumn; Initialize then runs the query
 * once, waiting for it synchronously, and stores each row's table name, optional comment and one
 * value per declared tag under the bare table name, ignoring case. Handle is then called per
 * table: its first call creates the table set with its tags, and a table whose name matches a
 * stored row becomes a subtable carrying that row's tag values.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;

namespace Evmedex.Data.Modelling;

/// <summary>
/// 使用表模型的表集模型构建器
/// </summary>
internal sealed class UsageTableSetModellingHandler : TableModellingHandler, IUsageTableSetRuler
{
    #region 字段

    private readonly string _TableSetId;
    private readonly string _TableSetName;
    private readonly string _UsageTable;
    private readonly string _TableSetSymbol;
    private readonly string _TableSetComment;

    private readonly int _TableNameColumnIndex;
    private readonly int _TableCommentColumnIndex;

    private readonly IList<ITagColumnInfo> _TagColumnInfos;

    // 这里直接存储来自查询的原始数据快照
    private readonly IDictionary<string, SubtableRecord> _SubtableRecords;
    /// <summary>
    /// Schema from the first schema-qualified row; when set and defined, the table set is placed
    /// there instead of the schema of the table first handled.
    /// </summary>
    private string _SchemaName;

    /// <summary>
    /// Created on the first Handle call and reused, so this handler yields one table set however
    /// many subtables match.
    /// </summary>
    private TableSetDefinition _TableSetDefinition;

    #endregion

    #region 构造

    public UsageTableSetModellingHandler(
        string tableId,
        string tableName,
        string tableSymbol,
        string tableComment,
        string usageTable,
        int tableNameColumnIndex,
        int tableCommentColumnIndex = -1)
    {
        _TableSetId = tableId;
        _TableSetName = tableName;
        _TableSetSymbol = tableSymbol;
        _TableSetComment = tableComment;
        _UsageTable = usageTable;

        _TagColumnInfos = [];
        _SubtableRecords = new Dictionary<string, SubtableRecord>(StringComparer.OrdinalIgnoreCase);

        _TableNameColumnIndex = tableNameColumnIndex;
        _TableCommentColumnIndex = tableCommentColumnIndex;
    }

    #endregion

    #region 初始化

    public override void Initialize(IModeler modeler, ISchemasLoader schemasLoader, ISQLSession session)
    {
        // Trailing semicolons are trimmed before wrapping the query as a subquery, e.g. "select
        // name, kind from registry;" becomes "SELECT * FROM (select name, kind from registry) AS
        // a;"; column indices given to this handler refer to that result.
        string usageQuery = $"SELECT * FROM ({_UsageTable.TrimEnd(';')}) AS a;";

        // 执行查询并直接映射
        var records = session.NewExecutor(usageQuery)
            .ReadAsync(r =>
            {
                // 直接读取字符串，避免对象转换
                var name = r.GetString(_TableNameColumnIndex);
                string comment = null;
                // A negative index, -1 by default, means there is no comment column.
                if (_TableCommentColumnIndex >= 0)
                    comment = r.GetNullableString(_TableCommentColumnIndex);

                // 预先分配数组
                var tagValues = new object[_TagColumnInfos.Count];
                // Tag values are stored by position, in the same order as _TagColumnInfos, so
                // Handle can pair them with the tags by the name at that index.
                for (int i = 0; i < _TagColumnInfos.Count; i++)
                {
                    var tagInfo = _TagColumnInfos[i];
                    var colIdx = tagInfo.ColumnIndex;

                    // 只有在数据不为 DBNull 时才读取
                    if (!r.IsDBNull(colIdx))
                    {
                        // 使用预先构建好的 Accessor 快速读取
                        tagValues[i] = tagInfo.GetTagType(modeler).Accessor.Read(r, colIdx);
                    }
                }

                // 拆分 Schema.Table
                string schema = null;
                // Only the first dot splits: "sales.orders" gives schema "sales" and name
                // "orders", "a.b.c" gives "a" and "b.c", and a name without a dot keeps a null
                // schema.
                var parts = name.Split(['.'], 2);
                if (parts.Length == 2)
                {
                    schema = parts[0];
                    name = parts[1];
                }

                return (SubtableSchema: schema, SubtableName: name, SubtableComment: comment, TagValues: tagValues);
            }, CancellationToken.None)
            .ConfigureAwait(false).GetAwaiter().GetResult();

        // 存储记录供后续 Handle 使用
        if (records.Count > 0)
        {
            string schema = null;
            foreach (var item in records)
            {
                // Only the first non-empty schema counts; rows from other schemas are still
                // stored.
                if (!string.IsNullOrEmpty(item.SubtableSchema) && schema is null)
                    schema = item.SubtableSchema;

                var record = new SubtableRecord(item.SubtableName, item.SubtableComment, item.TagValues);
                // Add throws ArgumentException when two rows share a bare name, case ignored, even
                // if they came from different schemas.
                _SubtableRecords.Add(item.SubtableName, record);
            }

            if (schema != null)
                _SchemaName = schema;
        }
    }

    #endregion

    #region 处理

    public override bool Handle(ITableModellingContext context, out VirtualTableDefinition virtualTable)
    {
        // 延迟创建TableSetDefinition直到确实需要
        if (_TableSetDefinition == null)
        {
            // Falls back to the handled table's schema when no schema was read or it is not
            // defined in the database.
            var tableSets = context.CurrentSchema.TableSets;
            // 把表集添加到指定的架构内
            if (!string.IsNullOrEmpty(_SchemaName) && context.CurrentDatabase.Schemas.TryGet(_SchemaName, out var schema))
                tableSets = schema.TableSets;
            // Runs on the first Handle call whether or not that table matches.
            _TableSetDefinition = tableSets.Add(_TableSetId, _TableSetName, _TableSetSymbol, _TableSetComment);

            // 添加标签定义
            foreach (var tagInfo in _TagColumnInfos)
            {
                // Each tag uses its name for both of the first two arguments.
                _TableSetDefinition.Tags.Add(
                    tagInfo.TagName,
                    tagInfo.TagName,
                    tagInfo.GetTagType(context.CurrentDatabase.Scheme.Modeler),
                    tagInfo.TagComment);
            }
        }

        virtualTable = null;

        // The lookup key is the bare table name, matching how records are stored.
        string substableName = context.CurrentTableName;
        // 检查是否匹配任何子表记录
        if (_SubtableRecords.ContainsKey(substableName))
        {
            var record = _SubtableRecords[substableName];

            // 添加子表
            var subtable = _TableSetDefinition.Subtables.Add(context.CurrentTableId, record.Name, record.Comment);

            // 更新子表的标签值
            for (int i = 0; i < _TableSetDefinition.Tags.Count; i++)
            {
                // Tags are kept sorted by name, so each one is found by the name of the tag column
                // whose position its value has in record.TagValues.
                var tag = _TableSetDefinition.Tags[_TagColumnInfos[i].TagName]!;
                subtable.TagValues.Add(tag, record.TagValues[i]);
            }

            // Returning the shared set means CreateDatabaseInfo sees one definition for every
            // subtable and loads its columns only while it has none, always from its first
            // subtable.
            virtualTable = _TableSetDefinition;
            // 这里返回true表示匹配
            // 底层有可能是视图也可能是表
            return true;
        }

        // Any name not in the query result gives false and a null table.
        return false;
    }

    #endregion

    #region IUsageTableSetRuler

    /// <summary>
    /// Returns this so declarations chain; tags must be declared before Initialize.
    /// </summary>
    public IUsageTableSetRuler AddTagColumn(int columnIndex, string tagName, DataType tagType, string tagComment)
    {
        _TagColumnInfos.Add(new TagColumnInfo(columnIndex, tagName, tagType, tagComment));
        return this;
    }

    /// <summary>
    /// The type is kept as name, size, scale and nullability and resolved through GetTagType when
    /// first needed.
    /// </summary>
    public IUsageTableSetRuler AddTagColumn(int columnIndex, string tagName, string tagType, int? size, int? scale, bool isNullable, string tagComment)
    {
        _TagColumnInfos.Add(new LazyTagColumnInfo(columnIndex, tagName, tagType, size, scale, isNullable, tagComment));
        return this;
    }

    #endregion
}
