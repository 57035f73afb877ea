/*
 * Hands out an asynchronous session runner for each data source. Build wraps the session builder
 * and optional creation settings in a request, reads the response the mapped collection holds for
 * that request (the collection's factory makes one for a request it lacks), and returns that
 * response's runner, built on first read.
 */
using Evmedex.Collections;
using Evmedex.Data;

namespace Evmedex.Internal;

struct AsyncLocalSQLSessionReq(ILocalSQLSessionBuilder sessionBuilder, ILocalCreation? localCreation) :
    IComparable<AsyncLocalSQLSessionReq>
{
    private readonly ILocalSQLSessionBuilder _SessionBuilder = sessionBuilder;
    private readonly ILocalCreation? _LocalCreation = localCreation;

    public int CompareTo(AsyncLocalSQLSessionReq other)
    {
        // The key joins provider name and path with a colon. For example, "X:a.db" and "x:A.DB"
        // compare as 0, and the creation settings take no part in the ordering.
        string key = _SessionBuilder.Provider.Name + ':' + _SessionBuilder.Path;
        string otherKey = other._SessionBuilder.Provider.Name + ':' + other._SessionBuilder.Path;
        return StringComparer.OrdinalIgnoreCase.Compare(key, otherKey);
    }

    public IAsyncLocalSQLSession Build() => new AsyncLocalSQLSession(_SessionBuilder, _LocalCreation);
}

sealed class AsyncLocalSQLSessionResp(AsyncLocalSQLSessionReq req)
{
    private readonly AsyncLocalSQLSessionReq _Req = req;
    private IAsyncLocalSQLSession? _AsyncLocalSQLSession;

    public AsyncLocalSQLSessionReq Req => _Req;

    /// <summary>
    /// Built from the request on first read and kept, so later reads return the same runner.
    /// </summary>
    public IAsyncLocalSQLSession AsyncLocalSQLSession => _AsyncLocalSQLSession ?? (_AsyncLocalSQLSession = _Req.Build());
}

sealed class AsyncLocalSQLSessionBuilder : IAsyncLocalSQLSessionBuilder
{
    private readonly IMappedCollection<AsyncLocalSQLSessionResp, AsyncLocalSQLSessionReq> _SessionResps;

    public AsyncLocalSQLSessionBuilder() => _SessionResps = MappedCollection.Empty
        <AsyncLocalSQLSessionResp, AsyncLocalSQLSessionReq>(resp => resp.Req, null, req => new AsyncLocalSQLSessionResp(req));

    public IAsyncLocalSQLSession Build(ILocalSQLSessionBuilder sessionBuilder, ILocalCreation? localCreation)
    {
        AsyncLocalSQLSessionReq req = new(sessionBuilder, localCreation);
        AsyncLocalSQLSessionResp resp = _SessionResps[req];
        return resp.AsyncLocalSQLSession;
    }
}
