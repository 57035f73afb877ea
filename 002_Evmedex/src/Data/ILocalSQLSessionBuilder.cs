/*
 * Builds local SQL sessions from a path, including read-only sessions. The builder's provider
 * hands out a builder per path. An ILocalCreation callback is given the session and an isNew flag
 * when GetSession is called with it.
 */
namespace Evmedex.Data;

public interface ILocalCreation
{
    void OnSession(ILocalSQLSession session, bool isNew);
}

public interface ILocalSQLSessionBuilder : ISQLSessionBuilder<ILocalSQLSession, ILocalSQLSessionBuilder, ILocalSQLSessionBuilderProvider>
{
    string Path { get; }

    ILocalSQLSession GetSession();

    /// <summary>
    /// This overload takes the creation callback and passes it the session with the isNew flag.
    /// </summary>
    ILocalSQLSession GetSession(ILocalCreation creation);

    ILocalSQLSession GetReadonlySession();
}

public interface ILocalSQLSessionBuilderProvider : ISQLSessionBuilderProvider<ILocalSQLSession, ILocalSQLSessionBuilder, ILocalSQLSessionBuilderProvider>, ISQLSessionBuilderProvider
{
    ILocalSQLSessionBuilder GetBuilder(string path);
}
