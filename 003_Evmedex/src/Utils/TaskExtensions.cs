namespace Evmedex.Utils;

/// <summary>
/// Task 异步类型的扩展方法。
/// </summary>
public static class TaskExtensions
{
    /// <summary>
    /// 扩展 Task 类型，使之支持可取消操作的异步方法。
    /// </summary>
    /// <param name="task">Task 对象。</param>
    /// <param name="cancellationToken">标记任务无法完成以便提前取消监视的 CancellationToken 取消令牌。</param>
    /// <returns>一个异步操作任务。</returns>
    public static async Task WithCancellation(this Task task, CancellationToken cancellationToken)
    {
        var tcs = new TaskCompletionSource<bool>();
        // Registering on an already cancelled token runs the callback at once. Disposing the
        // registration unhooks it once either task has finished.
        using (cancellationToken.Register(static s => ((TaskCompletionSource<bool>)s!).TrySetResult(true), tcs))
            if (task != await Task.WhenAny(task, tcs.Task).ConfigureAwait(false))
                throw new OperationCanceledException(cancellationToken);
        // Awaiting the finished task again rethrows its exception or cancellation.
        await task.ConfigureAwait(false);
    }
    /// <summary>
    /// 扩展 Task 类型，使之支持可取消操作的异步方法。
    /// </summary>
    /// <typeparam name="T">指定返回的任务类型。</typeparam>
    /// <param name="task">Task 对象。</param>
    /// <param name="cancellationToken">标记任务无法完成以便提前取消监视的 CancellationToken 取消令牌。</param>
    /// <returns>返回一个指定类型任务的异步操作任务。</returns>
    public static async Task<T> WithCancellation<T>(this Task<T> task, CancellationToken cancellationToken)
    {
        var tcs = new TaskCompletionSource<bool>();
        using (cancellationToken.Register(static s => ((TaskCompletionSource<bool>)s!).TrySetResult(true), tcs))
            if (task != await Task.WhenAny(task, tcs.Task).ConfigureAwait(false))
                throw new OperationCanceledException(cancellationToken);
        // Same as the non-generic form; the result or exception of the finished task flows through
        // here.
        return await task.ConfigureAwait(false);
    }
}
