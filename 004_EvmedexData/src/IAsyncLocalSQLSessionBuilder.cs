/*
 * Produces an IAsyncLocalSQLSession from a local session builder and an ILocalCreation.
 */
namespace Evmedex.Data;

public interface IAsyncLocalSQLSessionBuilder
{
    IAsyncLocalSQLSession Build(ILocalSQLSessionBuilder sessionBuilder, ILocalCreation localCreation);
}
