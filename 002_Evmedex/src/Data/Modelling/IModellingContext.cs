/*
 * Modelling context: the modeler, the current database, and typed options in the generic form.
 */
namespace Evmedex.Data.Modelling;

public interface IModellingContext
{
    IModeler Modeller { get; }
    DatabaseDefinition CurrentDatabase { get; }
}

public interface IModellingContext<TOptions> : IModellingContext
{
    TOptions Options { get; }
}
