/*
 * Base modelling context with a modeler and the current database; the generic form adds typed
 * options.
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
