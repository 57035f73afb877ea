/*
 * Builds local SQL sessions tied to a Path, offering plain, ILocalCreation-taking and read-only
 * getters. The creation argument may be null.
 */
namespace Evmedex.Data;

public interface ILocalSQLSessionBuilder : ISQLSessionBuilder<
    ILocalSQLSession,
    ILocalSQLSessionBuilder,
    ILocalSQLSessionBuilderProvider
>
{
    string Path { get; }

    ILocalSQLSession GetSession();
    ILocalSQLSession GetSession(ILocalCreation? creation);
    ILocalSQLSession GetReadonlySession();
}
