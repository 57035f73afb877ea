/*
 * Context for modelling one schema: its id, name and comment, plus inherited modeler and database.
 * The handler is initialised with the loader and session before Handle.
 */
namespace Evmedex.Data.Modelling;

public interface ISchemaModellingContext : IModellingContext
{
    string CurrentSchemaId { get; }
    string CurrentSchemaName { get; }
    string CurrentSchemaComment { get; }
}

public interface ISchemaModellingHandler
{
    void Initialize(ISchemasLoader schemasLoader, ISQLSession session);
    bool Handle(ISchemaModellingContext context, out SchemaDefinition schema);
}
