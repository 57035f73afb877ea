/*
 * Holds the modeler and the database being built, and hands out one reusable sub-context each for
 * schemas, tables and views. Each Get call sets the current object on that shared instance and
 * returns it. A returned context therefore reflects only the most recent call of its kind and
 * should not be kept across calls. The generic subclass adds an options value.
 */
namespace Evmedex.Data.Modelling;

internal class ModellingContext : IModellingContext
{
    /// <summary>
    /// Created once in the constructor and reused for every schema, table or view.
    /// </summary>
    private readonly SchemaModellingContext _SchemaModellingContext;
    private readonly TableModellingContext _TableModellingContext;
    private readonly ViewModellingContext _ViewModellingContext;

    public ModellingContext(IModeler modeller, DatabaseDefinition database)
    {
        Modeller = modeller;
        CurrentDatabase = database;
        _SchemaModellingContext = new SchemaModellingContext(this);
        _TableModellingContext = new TableModellingContext(this);
        _ViewModellingContext = new ViewModellingContext(this);
    }

    public IModeler Modeller { get; }

    public DatabaseDefinition CurrentDatabase { get; }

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
}

/// <summary>
/// The options are fixed at construction and offered to handlers beside the modeler and database.
/// </summary>
internal sealed class ModellingContext<TOptions>(IModeler modeller, DatabaseDefinition database, TOptions options) : ModellingContext(modeller, database), IModellingContext<TOptions>
{
    public TOptions Options { get; } = options;
}
