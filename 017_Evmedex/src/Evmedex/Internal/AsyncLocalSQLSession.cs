using System.Collections.Concurrent;
using Evmedex.Collections;
using Evmedex.Data;

namespace Evmedex.Internal;

/// <summary>
/// Runs work against one local database one batch at a time. The first caller to set _Loading opens
/// a session, drains the queue, then runs its own action; callers arriving meanwhile are queued for
/// the next session opened.
/// </summary>
sealed class AsyncLocalSQLSession : IAsyncLocalSQLSession
{
    private readonly ConcurrentQueue<SessionActionBase> _Actions;
    private readonly ILocalSQLSessionBuilder _SessionBuilder;
    private readonly ILocalCreation? _LocalCreation;
    private readonly string _Key;
    /// <summary>
    /// 0 while idle and 1 while a caller holds a session; only changed with Interlocked.
    /// </summary>
    private int _Loading;

    public AsyncLocalSQLSession(ILocalSQLSessionBuilder sessionBuilder, ILocalCreation? localCreation)
    {
        _Actions = [];
        _SessionBuilder = sessionBuilder;
        _LocalCreation = localCreation;
        // Same key format as AsyncLocalSQLSessionReq.CompareTo, e.g. provider "sqlite" and path
        // "a.db" give "sqlite:a.db".
        _Key = _SessionBuilder.Provider.Name + ':' + _SessionBuilder.Path;
    }

    public string Key => _Key;

    private ILocalSQLSession GetSession() => _LocalCreation is null ?
        _SessionBuilder.GetSession() : _SessionBuilder.GetSession(_LocalCreation);

    /// <summary>
    /// The caller that acquires the flag does not wait for queued actions on other threads; it runs
    /// them synchronously before its own action.
    /// </summary>
    public Task Wait(Func<ILocalSQLSession, Task> action)
    {
        // Only the caller that moves _Loading from 0 to 1 opens a session; every other caller
        // enqueues and returns at once.
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                // Queued work runs before the current caller's action, so earlier requests get the
                // session first.
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    sessionAction.Run(session);
                }
                try
                {
                    // The returned task is not awaited, so the finally block disposes the session
                    // once the action's synchronous part returns.
                    return action(session);
                }
                catch (Exception e)
                {
                    // A synchronous throw from the action becomes a faulted task, so both failure
                    // modes reach the caller the same way and the finally block still runs.
                    return Task.FromException(e);
                }
            }
            finally
            {
                session.Dispose();
                // The flag is released only after disposal, so no second session for this runner
                // is opened while this one is still open.
                Interlocked.Exchange(ref _Loading, 0);
            }
        }
        // Reached only while another caller holds the session; the returned task completes when a
        // later session drains the queue.
        SessionAction result = new(action);
        _Actions.Enqueue(result);
        return result.Result;
    }

    public Task Wait<TA>(TA arg, Func<ILocalSQLSession, TA, Task> action)
    {
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    sessionAction.Run(session);
                }
                try
                {
                    return action(session, arg);
                }
                catch (Exception e)
                {
                    return Task.FromException(e);
                }
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
            }
        }
        SessionAction<TA> result = new(arg, action);
        _Actions.Enqueue(result);
        return result.Result;
    }

    public Task<T> Wait<T>(Func<ILocalSQLSession, Task<T>> func)
    {
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    sessionAction.Run(session);
                }
                try
                {
                    return func(session);
                }
                catch (Exception e)
                {
                    return Task.FromException<T>(e);
                }
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
            }
        }
        FullySessionAction<T> result = new(func);
        _Actions.Enqueue(result);
        return result.Result;
    }

    public Task<T> Wait<TA, T>(TA arg, Func<ILocalSQLSession, TA, Task<T>> func)
    {
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    sessionAction.Run(session);
                }
                try
                {
                    return func(session, arg);
                }
                catch (Exception e)
                {
                    return Task.FromException<T>(e);
                }
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
            }
        }
        FullySessionAction<TA, T> result = new(arg, func);
        _Actions.Enqueue(result);
        return result.Result;
    }

    public ValueTask Wait(Func<ILocalSQLSession, ValueTask> action)
    {
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    sessionAction.Run(session);
                }
                try
                {
                    return action(session);
                }
                catch (Exception e)
                {
                    return ValueTask.FromException(e);
                }
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
            }
        }
        ValueSessionAction result = new(action);
        _Actions.Enqueue(result);
        return result.Result;
    }

    public ValueTask Wait<TA>(TA arg, Func<ILocalSQLSession, TA, ValueTask> action)
    {
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    sessionAction.Run(session);
                }
                try
                {
                    return action(session, arg);
                }
                catch (Exception e)
                {
                    return ValueTask.FromException(e);
                }
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
            }
        }
        ValueSessionAction<TA> result = new(arg, action);
        _Actions.Enqueue(result);
        return result.Result;
    }

    public ValueTask<T> Wait<T>(Func<ILocalSQLSession, ValueTask<T>> func)
    {
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    sessionAction.Run(session);
                }
                try
                {
                    return func(session);
                }
                catch (Exception e)
                {
                    return ValueTask.FromException<T>(e);
                }
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
            }
        }
        ValueFullySessionAction<T> result = new(func);
        _Actions.Enqueue(result);
        return result.Result;
    }

    public ValueTask<T> Wait<TA, T>(TA arg, Func<ILocalSQLSession, TA, ValueTask<T>> func)
    {
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    sessionAction.Run(session);
                }
                try
                {
                    return func(session, arg);
                }
                catch (Exception e)
                {
                    return ValueTask.FromException<T>(e);
                }
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
            }
        }
        ValueFullySessionAction<TA, T> result = new(arg, func);
        _Actions.Enqueue(result);
        return result.Result;
    }
}
