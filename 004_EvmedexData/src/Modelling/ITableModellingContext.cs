/*
 * Carries the current schema and table identity; TryHandle returns a VirtualTableDefinition
 * through an out parameter.
 */
namespace Evmedex.Data.Modelling;

public interface ITableModellingContext : IModellingContext
{
    SchemaDefinition CurrentSchema { get; }
    string CurrentTableId { get; }
    string CurrentTableName { get; }
    string? CurrentTableComment { get; }
    bool TryHandle(out VirtualTableDefinition table);
}
