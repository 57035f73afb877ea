/*
 * Combines initialization with a modeler, a schema loader and a session with bool-returning Handle
 * overloads for schema and table contexts.
 */
namespace Evmedex.Data.Modelling;

public interface IModellingHandler
{
    void Initialize(IModeler modeler, ISchemasLoader schemasLoader, ISQLSession session);
    bool Handle(ISchemaModellingContext context, out SchemaDefinition schema);
    bool Handle(ITableModellingContext context, out VirtualTableDefinition virtualTable);
}
