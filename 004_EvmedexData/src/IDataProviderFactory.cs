/*
 * Looks up four kinds of session builder provider by name: database, local, HTTP document and
 * document database. The Get methods have nullable return types, while the GetRequired variants
 * return non-nullable types.
 */
namespace Evmedex.Data;

public interface IDataProviderFactory
{
    IDbSQLSessionBuilderProvider? GetDbProvider(string name);
    ILocalSQLSessionBuilderProvider? GetLocalProvider(string name);
    IHttpDocSessionBuilderProvider? GetHttpDocProvider(string name);
    IDocDbSessionBuilderProvider? GetDocDbProvider(string name);

    IDbSQLSessionBuilderProvider GetRequiredDbProvider(string name);
    ILocalSQLSessionBuilderProvider GetRequiredLocalProvider(string name);
    IHttpDocSessionBuilderProvider GetRequiredHttpDocProvider(string name);
    IDocDbSessionBuilderProvider GetRequiredDocDbProvider(string name);
}
