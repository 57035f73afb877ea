/*
 * Takes a schemas loader and a session at Initialize, and handles schema contexts.
 */
namespace Evmedex.Data.Modelling;

public interface ISchemaModellingHandler
{
    void Initialize(ISchemasLoader schemasLoader, ISQLSession session);
    bool Handle(ISchemaModellingContext context, out SchemaDefinition schema);
}
