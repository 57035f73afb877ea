/*
 * Adds schema and table modelling handlers, with each Add returning the builder for chaining.
 */
namespace Evmedex.Data.Modelling;

public interface IModellingHandlerBuilder
{
    IModellingHandlerBuilder Add(ISchemaModellingHandler schemaModellingHandler);
    IModellingHandlerBuilder Add(ITableModellingHandler tableModellingHandler);
}
