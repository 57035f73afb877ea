using System.Collections.Concurrent;
using Evmedex.Collections;
using Evmedex.Data;

namespace Evmedex.Internal;

/// <summary>
/// Runs work against one local database one batch at a time. The first caller to set _Loading opens
/// a session, drains the queue, then runs its own action; callers arriving meanwhile are queued and
/// run, in order, on the next session opened once that one is released.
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
    /// them, one after another, before its own action.
    /// </summary>
    public async Task Wait(Func<ILocalSQLSession, Task> action)
    {
        // Only the caller that moves _Loading from 0 to 1 opens a session; every other caller
        // enqueues its action and waits for it to run.
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                // Queued work runs before the current caller's action, so earlier requests get the
                // session first.
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    await sessionAction.Run(session).ConfigureAwait(false);
                }
                // The action is awaited, so the finally block disposes the session only once it
                // has completed; a throw from the action reaches the caller as a faulted task.
                await action(session).ConfigureAwait(false);
            }
            finally
            {
                session.Dispose();
                // The flag is released only after disposal, so no second session for this runner
                // is opened while this one is still open.
                Interlocked.Exchange(ref _Loading, 0);
                // Actions queued while this session was held run now, on a session of their own.
                await RunQueued().ConfigureAwait(false);
            }
            return;
        }
        // Reached only while another caller holds the session; the action runs once the holder
        // releases it (or here, if it already has).
        SessionAction result = new(action);
        _Actions.Enqueue(result);
        await RunQueued().ConfigureAwait(false);
        await result.Result.ConfigureAwait(false);
    }

    /// <summary>
    /// Runs the queued actions on a session of its own while no caller holds one. Every caller
    /// that releases the flag or queues an action comes here, so an action queued just as the
    /// holder released its session still runs.
    /// </summary>
    private async Task RunQueued()
    {
        while (!_Actions.IsEmpty && Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    await sessionAction.Run(session).ConfigureAwait(false);
                }
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
            }
        }
    }

    public async Task Wait<TA>(TA arg, Func<ILocalSQLSession, TA, Task> action)
    {
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    await sessionAction.Run(session).ConfigureAwait(false);
                }
                await action(session, arg).ConfigureAwait(false);
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
                await RunQueued().ConfigureAwait(false);
            }
            return;
        }
        SessionAction<TA> result = new(arg, action);
        _Actions.Enqueue(result);
        await RunQueued().ConfigureAwait(false);
        await result.Result.ConfigureAwait(false);
    }

    public async Task<T> Wait<T>(Func<ILocalSQLSession, Task<T>> func)
    {
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    await sessionAction.Run(session).ConfigureAwait(false);
                }
                return await func(session).ConfigureAwait(false);
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
                await RunQueued().ConfigureAwait(false);
            }
        }
        FullySessionAction<T> result = new(func);
        _Actions.Enqueue(result);
        await RunQueued().ConfigureAwait(false);
        return await result.Result.ConfigureAwait(false);
    }

    public async Task<T> Wait<TA, T>(TA arg, Func<ILocalSQLSession, TA, Task<T>> func)
    {
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    await sessionAction.Run(session).ConfigureAwait(false);
                }
                return await func(session, arg).ConfigureAwait(false);
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
                await RunQueued().ConfigureAwait(false);
            }
        }
        FullySessionAction<TA, T> result = new(arg, func);
        _Actions.Enqueue(result);
        await RunQueued().ConfigureAwait(false);
        return await result.Result.ConfigureAwait(false);
    }

    public async ValueTask Wait(Func<ILocalSQLSession, ValueTask> action)
    {
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    await sessionAction.Run(session).ConfigureAwait(false);
                }
                await action(session).ConfigureAwait(false);
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
                await RunQueued().ConfigureAwait(false);
            }
            return;
        }
        ValueSessionAction result = new(action);
        _Actions.Enqueue(result);
        await RunQueued().ConfigureAwait(false);
        await result.Result.ConfigureAwait(false);
    }

    public async ValueTask Wait<TA>(TA arg, Func<ILocalSQLSession, TA, ValueTask> action)
    {
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    await sessionAction.Run(session).ConfigureAwait(false);
                }
                await action(session, arg).ConfigureAwait(false);
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
                await RunQueued().ConfigureAwait(false);
            }
            return;
        }
        ValueSessionAction<TA> result = new(arg, action);
        _Actions.Enqueue(result);
        await RunQueued().ConfigureAwait(false);
        await result.Result.ConfigureAwait(false);
    }

    public async ValueTask<T> Wait<T>(Func<ILocalSQLSession, ValueTask<T>> func)
    {
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    await sessionAction.Run(session).ConfigureAwait(false);
                }
                return await func(session).ConfigureAwait(false);
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
                await RunQueued().ConfigureAwait(false);
            }
        }
        ValueFullySessionAction<T> result = new(func);
        _Actions.Enqueue(result);
        await RunQueued().ConfigureAwait(false);
        return await result.Result.ConfigureAwait(false);
    }

    public async ValueTask<T> Wait<TA, T>(TA arg, Func<ILocalSQLSession, TA, ValueTask<T>> func)
    {
        if (Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
        {
            ILocalSQLSession session = GetSession();
            try
            {
                while (_Actions.TryDequeue(out SessionActionBase? sessionAction))
                {
                    await sessionAction.Run(session).ConfigureAwait(false);
                }
                return await func(session, arg).ConfigureAwait(false);
            }
            finally
            {
                session.Dispose();
                Interlocked.Exchange(ref _Loading, 0);
                await RunQueued().ConfigureAwait(false);
            }
        }
        ValueFullySessionAction<TA, T> result = new(arg, func);
        _Actions.Enqueue(result);
        await RunQueued().ConfigureAwait(false);
        return await result.Result.ConfigureAwait(false);
    }
}
