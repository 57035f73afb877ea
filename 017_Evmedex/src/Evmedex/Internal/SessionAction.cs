/*
 * Wraps a queued piece of session work so it can run later and hand its outcome back to whoever
 * queued it. Each wrapper holds the delegate, its argument when it takes one, and a
 * TaskCompletionSource. The queuer awaits Result while the runner calls Run with an open session.
 * Run awaits the delegate, then completes the source with its result or with the exception it
 * threw, so Run itself does not fault. The variants differ only in argument, result type, and
 * whether the delegate returns Task or ValueTask.
 */
using Evmedex.Data;

namespace Evmedex.Internal;

/// <summary>
/// Base for a deferred unit of work that is queued while the owning runner is busy and run later,
/// awaited in turn, against whatever session is opened next.
/// </summary>
abstract class SessionActionBase
{
    /// <summary>
    /// Returns a Task in every variant, so the runner can await any queued item the same way
    /// whatever the caller's delegate returns.
    /// </summary>
    public abstract Task Run(ILocalSQLSession session);
}

sealed class SessionAction(Func<ILocalSQLSession, Task> action) : SessionActionBase
{
    private readonly Func<ILocalSQLSession, Task> _Action = action;
    /// <summary>
    /// Created without options, so an awaiter of Result may continue inline on the thread that
    /// calls SetResult, before Run returns.
    /// </summary>
    private readonly TaskCompletionSource _Source = new();

    public Task Result => _Source.Task;

    public override async Task Run(ILocalSQLSession session)
    {
        try
        {
            // The drain loop awaits this before it moves on or disposes the session, so the action
            // has the session to itself until its task finishes.
            await _Action(session).ConfigureAwait(false);
            _Source.SetResult();
        }
        catch (Exception e)
        {
            // Catching here keeps one failing action from stopping the drain loop, and the
            // exception reaches the queuer instead. The task is faulted even for an
            // OperationCanceledException.
            _Source.SetException(e);
        }
    }
}

/// <summary>
/// The argument is stored at construction and passed to the delegate, after the session, when Run
/// is called.
/// </summary>
sealed class SessionAction<TA>(TA arg, Func<ILocalSQLSession, TA, Task> action) : SessionActionBase
{
    private readonly Func<ILocalSQLSession, TA, Task> _Action = action;
    private readonly TA _Arg = arg;
    private readonly TaskCompletionSource _Source = new();

    public Task Result => _Source.Task;

    public override async Task Run(ILocalSQLSession session)
    {
        try
        {
            await _Action(session, _Arg).ConfigureAwait(false);
            _Source.SetResult();
        }
        catch (Exception e)
        {
            _Source.SetException(e);
        }
    }
}

sealed class FullySessionAction<T>(Func<ILocalSQLSession, Task<T>> action) : SessionActionBase
{
    private readonly Func<ILocalSQLSession, Task<T>> _Action = action;
    private readonly TaskCompletionSource<T> _Source = new();

    public Task<T> Result => _Source.Task;

    public override async Task Run(ILocalSQLSession session)
    {
        try
        {
            T result = await _Action(session).ConfigureAwait(false);
            // The delegate's value goes to the source, so the queuer's awaited Result yields it
            // once the runner has run this item.
            _Source.SetResult(result);
        }
        catch (Exception e)
        {
            _Source.SetException(e);
        }
    }
}

sealed class FullySessionAction<TA, T>(TA arg, Func<ILocalSQLSession, TA, Task<T>> action) : SessionActionBase
{
    private readonly Func<ILocalSQLSession, TA, Task<T>> _Action = action;
    private readonly TA _Arg = arg;
    private readonly TaskCompletionSource<T> _Source = new();

    public Task<T> Result => _Source.Task;

    public override async Task Run(ILocalSQLSession session)
    {
        try
        {
            T result = await _Action(session, _Arg).ConfigureAwait(false);
            _Source.SetResult(result);
        }
        catch (Exception e)
        {
            _Source.SetException(e);
        }
    }
}

sealed class ValueSessionAction(Func<ILocalSQLSession, ValueTask> action) : SessionActionBase
{
    private readonly Func<ILocalSQLSession, ValueTask> _Action = action;
    private readonly TaskCompletionSource _Source = new();

    /// <summary>
    /// Each read wraps the same Task in a new ValueTask, so Result can be read more than once and
    /// all reads complete together.
    /// </summary>
    public ValueTask Result => new(_Source.Task);

    public override async Task Run(ILocalSQLSession session)
    {
        try
        {
            await _Action(session).ConfigureAwait(false);
            _Source.SetResult();
        }
        catch (Exception e)
        {
            _Source.SetException(e);
        }
    }
}

sealed class ValueSessionAction<TA>(TA arg, Func<ILocalSQLSession, TA,
    ValueTask> action) : SessionActionBase
{
    private readonly Func<ILocalSQLSession, TA, ValueTask> _Action = action;
    private readonly TA _Arg = arg;
    private readonly TaskCompletionSource _Source = new();

    public ValueTask Result => new(_Source.Task);

    public override async Task Run(ILocalSQLSession session)
    {
        try
        {
            // The ValueTask from the delegate is awaited once, here, and never stored.
            await _Action(session, _Arg).ConfigureAwait(false);
            _Source.SetResult();
        }
        catch (Exception e)
        {
            _Source.SetException(e);
        }
    }
}

sealed class ValueFullySessionAction<T>(Func<ILocalSQLSession, ValueTask<T>> action) : SessionActionBase
{
    private readonly Func<ILocalSQLSession, ValueTask<T>> _Action = action;
    private readonly TaskCompletionSource<T> _Source = new();

    public ValueTask<T> Result => new(_Source.Task);

    public override async Task Run(ILocalSQLSession session)
    {
        try
        {
            T result = await _Action(session).ConfigureAwait(false);
            // If the delegate throws before returning its ValueTask, the catch below still records
            // the exception.
            _Source.SetResult(result);
        }
        catch (Exception e)
        {
            _Source.SetException(e);
        }
    }
}

sealed class ValueFullySessionAction<TA, T>(TA arg, Func<ILocalSQLSession, TA, ValueTask<T>> action) : SessionActionBase
{
    private readonly Func<ILocalSQLSession, TA, ValueTask<T>> _Action = action;
    private readonly TA _Arg = arg;
    private readonly TaskCompletionSource<T> _Source = new();

    public ValueTask<T> Result => new(_Source.Task);

    public override async Task Run(ILocalSQLSession session)
    {
        try
        {
            T result = await _Action(session, _Arg).ConfigureAwait(false);
            _Source.SetResult(result);
        }
        catch (Exception e)
        {
            // The source is completed once per wrapper, because TryDequeue hands each queued item
            // to only one drain loop, which calls Run on it once.
            _Source.SetException(e);
        }
    }
}
