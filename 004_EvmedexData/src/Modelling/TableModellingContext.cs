/*
 * Exposes the table being modelled, set together with its target schema by ModellingContext before
 * each hand-off; id, name and comment throw InvalidOperationException while no table is set, and
 * Modeller and CurrentDatabase come from the owning context.
 */
using System;

namespace Evmedex.Data.Modelling;

internal sealed class TableModellingContext(ModellingContext modellingContext) : ITableModellingContext
{
    #region 字段
    private readonly ModellingContext _ModellingContext = modellingContext;
    #endregion

    #region 属性
    public IModellingContext ModellingContext => _ModellingContext;
    public SchemaDefinition CurrentSchema { get; set; }
    public TableInfo CurrentTable { get; set; }
    public string CurrentTableId => CurrentTable is not null ? CurrentTable.Id : throw new InvalidOperationException("先设置当前数据表才能访问数据表属性");
    public string CurrentTableName => CurrentTable is not null ? CurrentTable.Name : throw new InvalidOperationException("先设置当前数据表才能访问数据表属性");
    public string CurrentTableComment => CurrentTable is not null ? CurrentTable.Comment : throw new InvalidOperationException("先设置当前数据表才能访问数据表属性");
    public IModeler Modeller => _ModellingContext.Modeller;

    public DatabaseDefinition CurrentDatabase => _ModellingContext.CurrentDatabase;
    #endregion

    #region 方法

    /// <summary>
    /// Adds a plain table to the current schema from the table's id, name and comment; it returns
    /// false only when no schema is set, and throws instead when a schema is set but no table.
    /// </summary>
    public bool TryHandle(out VirtualTableDefinition table)
    {
        if (CurrentSchema != null)
        {
            table = CurrentSchema.Tables.Add(CurrentTableId, CurrentTableName, null, CurrentTableComment);
            return true;
        }

        table = null;
        return false;
    }
    #endregion
}
