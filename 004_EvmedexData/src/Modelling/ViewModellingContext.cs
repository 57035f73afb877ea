/*
 * Exposes the view being modelled in the same shape as the table context: ModellingContext sets
 * the target schema and view before each hand-off, and id, name and comment return null rather
 * than throwing when no view is set.
 */
namespace Evmedex.Data.Modelling;

internal sealed class ViewModellingContext(ModellingContext modellingContext) : ITableModellingContext
{
    #region 字段
    private readonly ModellingContext _ModellingContext = modellingContext;
    #endregion

    #region 属性
    public IModellingContext ModellingContext => _ModellingContext;
    public SchemaDefinition CurrentSchema { get; set; }
    public ViewInfo CurrentView { get; set; }
    public string CurrentTableId => CurrentView?.Id;
    public string CurrentTableName => CurrentView?.Name;
    public string CurrentTableComment => CurrentView?.Comment;
    public IModeler Modeller => _ModellingContext.Modeller;

    public DatabaseDefinition CurrentDatabase => _ModellingContext.CurrentDatabase;
    #endregion

    #region 方法

    public bool TryHandle(out VirtualTableDefinition table)
    {
        if (CurrentSchema != null && CurrentView != null)
        {
            // Adds the view with its script and materialized flag; false is returned unless both
            // schema and view are set.
            table = CurrentSchema.Views.Add(CurrentTableId, CurrentTableName, null, CurrentView.Script, CurrentView.IsMaterialized, CurrentTableComment);
            return true;
        }

        table = null;
        return false;
    }
    #endregion
}
