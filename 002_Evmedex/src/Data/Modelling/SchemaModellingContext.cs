/*
 * Exposes the schema currently being handled, along with the modeler and database taken from its
 * parent context. The schema accessors throw InvalidOperationException until CurrentSchema is set,
 * which GetSchemaModellingContext does before returning this object.
 */
namespace Evmedex.Data.Modelling;

internal sealed class SchemaModellingContext(ModellingContext modellingContext) : ISchemaModellingContext
{
    public IModellingContext ModellingContext { get; } = modellingContext;

    /// <summary>
    /// Overwritten on each GetSchemaModellingContext call.
    /// </summary>
    public SchemaInfo? CurrentSchema { get; set; }

    public string? CurrentSchemaId => CurrentSchema == null ? throw new InvalidOperationException("先设置当前架构才能访问架构属性") : CurrentSchema.Id;

    public string? CurrentSchemaName => CurrentSchema == null ? throw new InvalidOperationException("先设置当前架构才能访问架构属性") : CurrentSchema.Name;

    public string? CurrentSchemaComment => CurrentSchema == null ? throw new InvalidOperationException("先设置当前架构才能访问架构属性") : CurrentSchema.Comment;

    public IModeler Modeller => ModellingContext.Modeller;

    public DatabaseDefinition CurrentDatabase => ModellingContext.CurrentDatabase;
}
