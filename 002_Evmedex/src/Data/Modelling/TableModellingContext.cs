/*
 * Contexts passed to the handler for one table or one view, each holding the current schema
 * definition and the loaded source info. TryHandle is the default step, which adds a matching
 * definition to that schema. The parent context sets both properties before each handler call. The
 * table context throws when no table is set, while the view context returns null values instead.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Data.Modelling;

internal sealed class TableModellingContext : ITableModellingContext
{
    private readonly ModellingContext _ModellingContext;

    public TableModellingContext(ModellingContext modellingContext)
    {
        _ModellingContext = modellingContext;
    }

    public IModellingContext ModellingContext => _ModellingContext;

    public SchemaDefinition? CurrentSchema { get; set; }

    public TableInfo? CurrentTable { get; set; }

    public string? CurrentTableId => CurrentTable == null ? throw new InvalidOperationException("先设置当前数据表才能访问数据表属性") : CurrentTable.Id;

    public string? CurrentTableName => CurrentTable == null ? throw new InvalidOperationException("先设置当前数据表才能访问数据表属性") : CurrentTable.Name;

    public string? CurrentTableComment => CurrentTable == null ? throw new InvalidOperationException("先设置当前数据表才能访问数据表属性") : CurrentTable.Comment;


    public IModeler Modeller => _ModellingContext.Modeller;

    public DatabaseDefinition CurrentDatabase => _ModellingContext.CurrentDatabase;

    /// <summary>
    /// Returns false without adding anything when no schema is set; with a schema but no table, the
    /// accessors used below throw.
    /// </summary>
    public bool TryHandle([NotNullWhen(true)] out VirtualTableDefinition? table)
    {
        if (CurrentSchema != null)
        {
            // The source table's id, name and comment are used unchanged.
            table = CurrentSchema.Tables.Add(CurrentTableId!, CurrentTableName!, null, CurrentTableComment);
            return true;
        }
        table = null;
        return false;
    }
}

internal sealed class ViewModellingContext : ITableModellingContext
{
    private readonly ModellingContext _ModellingContext;

    public ViewModellingContext(ModellingContext modellingContext)
    {
        _ModellingContext = modellingContext;
    }

    public IModellingContext ModellingContext => _ModellingContext;

    public SchemaDefinition? CurrentSchema { get; set; }

    public ViewInfo? CurrentView { get; set; }

    /// <summary>
    /// Unlike in the table context, these return null rather than throw when no view is set.
    /// </summary>
    public string? CurrentTableId => CurrentView?.Id;

    public string? CurrentTableName => CurrentView?.Name;

    public string? CurrentTableComment => CurrentView?.Comment;


    public IModeler Modeller => _ModellingContext.Modeller;

    public DatabaseDefinition CurrentDatabase => _ModellingContext.CurrentDatabase;

    public bool TryHandle([NotNullWhen(true)] out VirtualTableDefinition? table)
    {
        if (CurrentSchema != null && CurrentView != null)
        {
            // Script is passed with a null-forgiving operator even though ViewInfo allows it to be
            // null.
            table = CurrentSchema.Views.Add(CurrentTableId!, CurrentTableName!, null, CurrentView.Script!, CurrentView.IsMaterialized, CurrentTableComment);
            return true;
        }
        table = null;
        return false;
    }
}
