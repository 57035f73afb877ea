/*
 * Declares the provider services: a connection string builder, a modeler and a field registry. It
 * also declares a generic builder that adds DatabaseFeatures to the base builder, with its three
 * type parameters constrained to refer to one another.
 */
using Evmedex.Data.Modelling;

namespace Evmedex.Data;

public interface ISQLSessionBuilderProvider
{
    IConnectionStringBuilder ConnectionStringBuilder { get; }
    IModeler Modeler { get; }
    IFieldInfoRegistry FieldInfoRegistry { get; }
}

public interface ISQLSessionBuilder<
    TSession, TBuilder, 
    TProvider
> : ISessionBuilder<
    TSession, TBuilder, 
    TProvider
>
    where TSession : ISQLSession<
        TSession, 
        TBuilder, 
        TProvider
    >
    where TBuilder : ISQLSessionBuilder<
        TSession, 
        TBuilder, 
        TProvider
    >
    where TProvider : ISQLSessionBuilderProvider<
        TSession, 
        TBuilder, 
        TProvider
    >
{
    /// <summary>
    /// Features is a flags value, so test members with HasFlag or a bitwise AND, not equality.
    /// </summary>
    DatabaseFeatures Features { get; }
}
