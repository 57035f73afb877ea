/*
 * Looks up the four kinds of session builder providers by name: SQL database, local SQL, HTTP
 * document and document database. Each kind has a Get form with a nullable result and a
 * GetRequired form.
 */
namespace Evmedex.Data;

public interface IDataProviderFactory
{
    IDbSQLSessionBuilderProvider? GetDbProvider(string name);
    ILocalSQLSessionBuilderProvider? GetLocalProvider(string name);

    IHttpDocSessionBuilderProvider? GetHttpDocProvider(string name);
    IDocDbSessionBuilderProvider? GetDocDbProvider(string name);

    /// <summary>
    /// The GetRequired forms have non-nullable return types, so callers need no null check.
    /// </summary>
    IDbSQLSessionBuilderProvider GetRequiredDbProvider(string name);
    ILocalSQLSessionBuilderProvider GetRequiredLocalProvider(string name);

    IHttpDocSessionBuilderProvider GetRequiredHttpDocProvider(string name);
    IDocDbSessionBuilderProvider GetRequiredDocDbProvider(string name);
}
