/*
 * Context for modelling one table within its schema. It has TryHandle, and its handler's Handle
 * gives a nullable VirtualTableDefinition, unlike IModellingHandler's non-nullable one.
 */
namespace Evmedex.Data.Modelling;

public interface ITableModellingContext : IModellingContext
{
    SchemaDefinition CurrentSchema { get; }
    string CurrentTableId { get; }
    string CurrentTableName { get; }
    string CurrentTableComment { get; }
    bool TryHandle(out VirtualTableDefinition? table);
}

public interface ITableModellingHandler
{
    void Initialize(IModeler modeler, ISchemasLoader schemasLoader, ISQLSession session);
    bool Handle(ITableModellingContext context, out VirtualTableDefinition? virtualTable);
}
