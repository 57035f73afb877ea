/*
 * Builds a database definition from catalog data read through a schemas loader, letting a
 * modelling handler decide which schemas, tables and views become definitions. The handler is
 * initialized first, then shown each schema, then each table whose schema now exists in the
 * definition, then each view. Columns and a primary key come from loader data keyed
 * case-insensitively by schema and table name. Foreign keys become relations only after every
 * table has its columns. Data-type names are also composed here for the modeler to resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evmedex.Collections;

namespace Evmedex.Data.Modelling;

/// <summary>
/// 建模器扩展方法
/// </summary>
public static partial class ModellerExtension
{
    /// <summary>
    /// 创建数据库定义信息
    /// </summary>
    /// <param name="modeler">数据建模器</param>
    /// <param name="schemasLoader">架构加载器</param>
    /// <param name="session">会话</param>
    /// <param name="handler">建模处理器</param>
    /// <returns>数据库定义信息</returns>
    public static DatabaseDefinition CreateDatabaseInfo(this IModeler modeler, ISchemasLoader schemasLoader, ISQLSession session, IModellingHandler handler)
    {
        // 加载基础信息
        handler.Initialize(modeler, schemasLoader, session);

        // 加载实体信息
        DataScheme dataScheme = new(modeler);
        DatabaseInfo databaseInfo = schemasLoader.LoadDatabaseInfo(session);
        // The database name is passed for both of the first two arguments.
        DatabaseDefinition databaseDefinition = dataScheme.Databases.Add(databaseInfo.Name, databaseInfo.Name, databaseInfo.Properties);

        // 创建建模上下文
        var modellingContext = new ModellingContext(modeler, databaseDefinition);

        // 遍历架构，交给处理器建立架构定义
        var schemaInfos = schemasLoader.LoadSchemaInfos(session).ToArray();
        foreach (SchemaInfo schemaInfo in schemaInfos)
        {
            // The same schema context instance comes back on each pass with its current schema
            // replaced, so the handler must use it before the next iteration.
            ISchemaModellingContext schemaModellingContext = modellingContext.GetSchemaModellingContext(schemaInfo);
            handler.Handle(schemaModellingContext, out _);
        }

        // 准备下一步的数据
        var tableInfos = schemasLoader.LoadTableInfos(session).GroupBy(t => t.SchemaName).ToArray();
        var tableColumnInfos = schemasLoader.LoadTableColumnInfos(session).GroupBy(c => (c.SchemaName, c.TableName)).MapBy(g => g.Key.SchemaName, g => g.Key.TableName, false, StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);
        var tablePKeyInfos = schemasLoader.LoadTablePKeyInfos(session).GroupBy(c => (c.SchemaName, c.TableName)).MapBy(g => g.Key.SchemaName, g => g.Key.TableName, false, StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);
        var tableFkInfos = schemasLoader.LoadTableFKeyInfos(session).GroupBy(c => (c.SchemaName, c.TableName)).MapBy(g => g.Key.SchemaName, g => g.Key.TableName, false, StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);

        foreach (var schemaTables in tableInfos)
        {
            // Tables whose schema was not defined during the schema pass are skipped, which is why
            // schemas must be handled first.
            if (!databaseDefinition.Schemas.TryGet(schemaTables.Key, out SchemaDefinition def))
                continue;

            foreach (var tInfo in schemaTables)
            {
                ITableModellingContext tableModellingContext = modellingContext.GetTableModellingContext(def, tInfo);
                if (!handler.Handle(tableModellingContext, out var table))
                    continue;

                // Continues when the handler gave no table (a null makes the comparison true) or
                // when the table already has columns; a table set returned again for a later
                // subtable already holds its columns, so columns are added once per definition.
                if (table?.Columns.Count != 0)
                    continue;

                string tableName = table.Name;

                // A table set has no physical table of its own, so its columns and key are read
                // from its first subtable.
                if (table is TableSetDefinition tableSetDefinition)
                {
                    tableName = tableSetDefinition.Subtables.First().Name;
                }

                if (!tableColumnInfos.TryGet(table.Schema.Name, tableName, out var cols))
                    continue;

                var cs = new Dictionary<int, ColumnDefinition>();
                // Columns are keyed by their catalog index so that primary key members, which are
                // given as indices, can be mapped back to definitions.
                foreach (TableColumnInfo c in cols)
                {
                    try
                    {
                        var col = table.Columns.Add(c.Index, c.Name, c.Name, null, c.ColumnDataType, c.Default, c.Comment);
                        cs.Add(c.Index, col);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                }

                // Only the first primary key record is used, and all its members are ascending;
                // every index in its key columns must have been added above, else the dictionary
                // lookup throws KeyNotFoundException.
                if (tablePKeyInfos.TryGet(table.Schema.Name, tableName, out var pkInfos))
                {
                    var pkInfo = pkInfos.First();
                    table.SetPrimaryKey(pkInfo.Name, pkInfo.KeyColumns.Select(i => cs[i]).Select(c => new PrimaryKeyMember(c, Ordering.Ascent)).ToArray(), pkInfo.Comment);
                }
            }
        }

        // 设置外键关系
        foreach (var table in databaseDefinition.Schemas.SelectMany(s => s.Tables))
        {
            // This pass runs after every table has columns, because a relation needs the columns
            // of both the referencing and the referenced table.
            string tableName = table.Name;

            if (table is TableSetDefinition tableSetDefinition)
            {
                tableName = tableSetDefinition.Subtables.First().Name;
            }

            if (!tableFkInfos.TryGet(table.Schema.Name, tableName, out var fkInfos))
                continue;

            // Each foreign key of the table becomes a relation.
            foreach (var fkInfo in fkInfos)
            {
                // Both ends are looked up by the names in the foreign key record; a key with
                // either table absent from the definition is skipped without error.
                if (!(databaseDefinition.TryFind(fkInfo.SchemaName, fkInfo.TableName, out var table1)
                    && databaseDefinition.TryFind(fkInfo.RefSchemaName, fkInfo.RefTableName, out var table2)))
                    continue;

                // ToDictionary throws if two columns share an index, and the indexer throws if a
                // key column index has no column.
                var cols1 = table1.Columns.ToDictionary(c => c.Index);
                ColumnDefinition[] keyCols = [.. fkInfo.KeyColumns.Select(i => cols1[i])];
                var cols2 = table2.Columns.ToDictionary(c => c.Index);
                ColumnDefinition[] refCols = [.. fkInfo.RefKeyColumns.Select(i => cols2[i])];
                // The relation is added to the referencing table, with the key name used for both
                // of the first two arguments.
                table1.Relations.Add(fkInfo.Name, fkInfo.Name, keyCols, refCols, fkInfo.Comment);
            }
        }

        // Views are handled last and receive only columns: no primary key and no relations.
        var viewInfos = schemasLoader.LoadViewInfos(session).ToArray().GroupBy(t => t.SchemaName);
        foreach (var schemaTables in viewInfos)
        {
            if (!databaseDefinition.Schemas.TryGet(schemaTables.Key, out SchemaDefinition schemaDef))
                continue;

            foreach (var vInfo in schemaTables)
            {
                ITableModellingContext viewModellingContext = modellingContext.GetViewModellingContext(schemaDef, vInfo);
                if (!handler.Handle(viewModellingContext, out var view))
                    continue;

                // A handler may report success yet give no view; that case is skipped.
                if (view is null)
                    continue;
                // View columns come from the same column map as table columns, keyed by the view's
                // own schema and name.
                if (!tableColumnInfos.TryGet(view.Schema.Name, view.Name, out var cols))
                    continue;

                var cs = new Dictionary<int, ColumnDefinition>();
                foreach (TableColumnInfo c in cols)
                {
                    var col = view.Columns.Add(c.Index, c.Name, c.Name, null, c.ColumnDataType, c.Default, c.Comment);
                    cs.Add(c.Index, col);
                }
            }
        }

        return databaseDefinition;
    }

    public static DatabaseDefinition GetDatabaseInfo(this IModeler modeler, ISQLSession session, Action<IModellingHandlerBuilder> builderAction = null)
    {
        // Handlers configured by the optional action are combined by the builder into one handler
        // bound to the modeler; with no action the builder is built as created.
        ModellingHandlerBuilder builder = new();
        builderAction?.Invoke(builder);
        var handler = builder.Build(modeler);
        // Delegates to the overload that takes an explicit handler.
        return modeler.GetDatabaseInfo(session, handler);
    }

    #region 解析数据类型

    /// <summary>
    /// 尝试解析数据类型
    /// </summary>
    /// <param name="modeler">数据建模器</param>
    /// <param name="name">类型名</param>
    /// <param name="size">长度</param>
    /// <param name="scale">精度</param>
    /// <param name="isNotNull">不允许null</param>
    /// <param name="dataType">数据类型</param>
    /// <returns>成功返回true，失败返回false</returns>
    public static bool TryResolveDataType(this IModeler modeler, string name, int? size, int? scale, bool isNotNull, out DataType dataType)
    {
        // Size and scale only count when given, and scale is ignored without a size; ("decimal",
        // 10, 2) gives "decimal(10,2)" and ("varchar", 50, null) gives "varchar(50)".
        string typeName;
        if (size == null)
            typeName = name;
        else if (scale is null)
            typeName = $"{name}({size.Value})";
        else
            typeName = $"{name}({size.Value},{scale.Value})";

        // The third argument is nullability, the inverse of isNotNull.
        var result = modeler.ResolveDataType(typeName, false, !isNotNull);
        if (result.IsSuccess)
        {
            dataType = result.Result;
            return true;
        }

        // On failure dataType holds the default value and false is returned.
        dataType = default;
        return false;
    }
    #endregion
}
