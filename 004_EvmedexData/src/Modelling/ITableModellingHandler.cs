/*
 * Initializes with a modeler, loader and session; Handle yields a VirtualTableDefinition through
 * an out parameter.
 */
namespace Evmedex.Data.Modelling;

public interface ITableModellingHandler
{
    void Initialize(IModeler modeler, ISchemasLoader schemasLoader, ISQLSession session);
    bool Handle(ITableModellingContext context, out VirtualTableDefinition virtualTable);
}
