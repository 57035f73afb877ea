/*
 * Adds the current schema id, name and optional comment to the modelling context.
 */
namespace Evmedex.Data.Modelling;

public interface ISchemaModellingContext : IModellingContext
{
    string CurrentSchemaId { get; }
    string CurrentSchemaName { get; }
    string? CurrentSchemaComment { get; }
}
