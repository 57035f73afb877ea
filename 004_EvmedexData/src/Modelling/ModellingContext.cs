/*
 * Shares one modeller and database definition with three child contexts created once in the
 * constructor and reused: each Get method overwrites the current schema, table or view on its
 * child and returns that same instance, so a context handed out earlier reflects the latest call
 * of its kind. The generic subclass adds a fixed options value.
 */
namespace Evmedex.Data.Modelling;

internal class ModellingContext : IModellingContext
{
    #region 字段
    private readonly SchemaModellingContext _SchemaModellingContext;
    private readonly TableModellingContext _TableModellingContext;
    private readonly ViewModellingContext _ViewModellingContext;
    #endregion

    #region 构造
    public ModellingContext(IModeler modeller, DatabaseDefinition database)
    {
        Modeller = modeller;
        CurrentDatabase = database;

        // Each child keeps a reference back to this object to forward Modeller and
        // CurrentDatabase.
        _SchemaModellingContext = new(this);
        _TableModellingContext = new(this);
        _ViewModellingContext = new(this);
    }
    #endregion

    #region 属性
    public IModeler Modeller { get; }
    public DatabaseDefinition CurrentDatabase { get; }
    #endregion

    #region 方法
    public ISchemaModellingContext GetSchemaModellingContext(SchemaInfo schema)
    {
        _SchemaModellingContext.CurrentSchema = schema;
        return _SchemaModellingContext;
    }
    public ITableModellingContext GetTableModellingContext(SchemaDefinition schema, TableInfo table)
    {
        _TableModellingContext.CurrentSchema = schema;
        _TableModellingContext.CurrentTable = table;
        return _TableModellingContext;
    }

    public ITableModellingContext GetViewModellingContext(SchemaDefinition schema, ViewInfo view)
    {
        _ViewModellingContext.CurrentSchema = schema;
        _ViewModellingContext.CurrentView = view;
        return _ViewModellingContext;
    }
    #endregion
}

/// <summary>
/// Passes modeller and database to the base constructor; Options is set once here.
/// </summary>
internal sealed class ModellingContext<TOptions>(IModeler modeller, DatabaseDefinition database, TOptions options) : ModellingContext(modeller, database), IModellingContext<TOptions>
{
    public TOptions Options { get; } = options;
}
