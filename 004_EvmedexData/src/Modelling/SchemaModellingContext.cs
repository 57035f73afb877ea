/*
 * Exposes the schema being modelled to a handler: ModellingContext sets CurrentSchema before each
 * hand-off, the id, name and comment properties throw InvalidOperationException while it is null,
 * and Modeller and CurrentDatabase are read through the owning context.
 */
using System;

namespace Evmedex.Data.Modelling;
internal sealed class SchemaModellingContext(ModellingContext modellingContext) : ISchemaModellingContext
{
    #region 属性
    public IModellingContext ModellingContext { get; } = modellingContext;
    public SchemaInfo CurrentSchema { get; set; }
    public string CurrentSchemaId => CurrentSchema is not null ? CurrentSchema.Id : throw new InvalidOperationException("先设置当前架构才能访问架构属性");
    public string CurrentSchemaName => CurrentSchema is not null ? CurrentSchema.Name : throw new InvalidOperationException("先设置当前架构才能访问架构属性");
    public string CurrentSchemaComment => CurrentSchema is not null ? CurrentSchema.Comment : throw new InvalidOperationException("先设置当前架构才能访问架构属性");
    public IModeler Modeller => ModellingContext.Modeller;
    public DatabaseDefinition CurrentDatabase => ModellingContext.CurrentDatabase;
    #endregion
}
