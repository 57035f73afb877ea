/*
 * Represents the outcome of an operation as a status code plus an optional exception, and
 * AmicableResult<T> adds a result value. A result is a success only when it has no exception and a
 * non-negative status. A negative status or any exception makes it faulted, and a
 * TaskCanceledException also marks it cancelled. The static factories force error codes negative
 * and wrap messages in GeneralException. From, Failure<TS> and the implicit conversion move status
 * and exception between the plain and the typed forms.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace Evmedex;

public readonly struct AmicableResult : IAmicableResult
{
    /// <summary>
    /// Status 0 with no exception, so IsSuccess is true.
    /// </summary>
    public static readonly AmicableResult Default = new(0, (Exception?)null);

    /// <summary>
    /// Null entries are dropped first. If none are left there is no exception, one is stored as it
    /// is, and two or more are wrapped in one AggregateException. An empty or all-null list with
    /// status -1 still gives a faulted result through the status alone.
    /// </summary>
    private AmicableResult(int status, IEnumerable<Exception>? exceptions)
    {
        this.Status = status;
        var es = exceptions?.Where(e => e != null).ToList() ?? [];
        switch (es.Count)
        {
            case 0:
                this.Exception = null;
                break;
            case 1:
                this.Exception = es[0];
                break;
            default:
                this.Exception = new AggregateException(es);
                break;
                
        }
    }

    private AmicableResult(int status, Exception? exception)
    {
        this.Status = status;
        this.Exception = exception;
    }

    public int Status { get; }

    [MemberNotNullWhen(false, nameof(Exception))]
    public bool IsSuccess => this.Exception == null && this.Status >= 0;

    [MemberNotNullWhen(true, nameof(Exception))]
    public bool IsFaulted => this.Exception != null || this.Status < 0;

    /// <summary>
    /// A cancellation also has a non-null exception, so IsFaulted is true and IsSuccess false for
    /// it; only this property tells cancellation apart from other faults.
    /// </summary>
    public bool IsCancelled => this.Exception is TaskCanceledException;

    public Exception? Exception { get; }

    /// <summary>
    /// The non-generic result carries no value, so this always reports no payload.
    /// </summary>
    public bool TryGetPayload([NotNullWhen(true)] out object? payload)
    {
        payload = null;
        return false;
    }

    /// <summary>
    /// If this side succeeded, source is returned, and otherwise a successful source returns this,
    /// so two successes give source. When both fail, their exceptions go into a new
    /// AggregateException, even when only one of them has an exception, and the status becomes -1.
    /// The original codes are not kept: statuses -5 and -7 with no exceptions give a bare Failure()
    /// with status -1.
    /// </summary>
    public AmicableResult Combine(AmicableResult source)
    {
        if (this.IsSuccess)
            return source;
        if (source.IsSuccess)
            return this;
        List<Exception> exs = [];
        if (this.Exception != null)
            exs.Add(this.Exception);
        if (source.Exception != null)
            exs.Add(source.Exception);
        return exs.Count > 0 ? Failure(new AggregateException(exs)) : Failure();
    }
    public static AmicableResult Succeed() => new(0, (Exception?)null);
    public static AmicableResult Succeed(Exception exception) => new(0, exception);
    public static AmicableResult Failure() => new(-1, (Exception?)null);
    /// <summary>
    /// Error codes are forced negative so that IsFaulted holds: 5 becomes -5, -3 stays -3, and 0,
    /// which would read as success, becomes -1. Every overload that takes an errorCode repeats this
    /// mapping.
    /// </summary>
    public static AmicableResult Failure(int errorCode) => new(errorCode == 0 ? -1 : (errorCode > 0 ? -errorCode : errorCode), (Exception?)null);
    public static AmicableResult Failure(Exception exception) => new(-1, exception);
    public static AmicableResult Failure(IEnumerable<Exception> exceptions) => new(-1, exceptions);
    public static AmicableResult Failure(string message) => new(-1, new GeneralException(message, null));
    public static AmicableResult Failure(int errorCode, string message) => new(errorCode == 0 ? - 1 : (errorCode > 0 ? - errorCode : errorCode), new GeneralException(message, null));
    public static AmicableResult Failure(string message, Exception exception) => new(-1, new GeneralException(message, exception));
    public static AmicableResult Failure(int errorCode, string message, Exception exception) => new(errorCode == 0 ? -1 : (errorCode > 0 ? -errorCode : errorCode), new GeneralException(message, exception));
    public static AmicableResult<T> Failure<T>(Exception exception) => AmicableResult<T>.Failure(-1, exception);
    public static AmicableResult<T> Failure<T>(string message) => AmicableResult<T>.Failure(-1, new GeneralException(message, null));
    public static AmicableResult<T> Failure<T>(int errorCode, string message) => AmicableResult<T>.Failure(errorCode == 0 ? - 1 : (errorCode > 0 ? - errorCode : errorCode), new GeneralException(message, null));
    public static AmicableResult<T> Failure<T>(string message, Exception exception) => AmicableResult<T>.Failure(-1, new GeneralException(message, exception));
    public static AmicableResult<T> Failure<T>(int errorCode, string message, Exception exception) => AmicableResult<T>.Failure(errorCode == 0 ? -1 : (errorCode > 0 ? - errorCode : errorCode), new GeneralException(message, exception));
    public static AmicableResult Cancel() => Cancel("The task is cancelled.");
    /// <summary>
    /// Status stays 0, but the TaskCanceledException makes the result faulted; the generic Cancel
    /// uses status 2 instead.
    /// </summary>
    public static AmicableResult Cancel(string message) => new(0, new TaskCanceledException(message));

    public static AmicableResult<T> From<T>(T result) => AmicableResult<T>.From(result);
    /// <summary>
    /// The converter runs only on success; otherwise status and exception are copied into the new
    /// type and Result is left at its default.
    /// </summary>
    public static AmicableResult<T> From<TS, T>(AmicableResult<TS> result, Func<TS, T> converter)
        => result.IsSuccess ? AmicableResult<T>.From(converter.Invoke(result.Result)) : AmicableResult<T>.Failure<TS>(result);
}

public readonly struct AmicableResult<T> : IAmicableResult
{
    /// <summary>
    /// Filters and collapses the exception list the same way as the non-generic constructor, and
    /// stores the result value next to it.
    /// </summary>
    private AmicableResult(int status, IEnumerable<Exception>? exceptions, T? result)
    {
        this.Status = status;
        var es = exceptions?.Where(e => e != null).ToList() ?? [];
        switch (es.Count)
        {
            case 0:
                this.Exception = null;
                break;
            case 1:
                this.Exception = es[0];
                break;
            default:
                this.Exception = new AggregateException(es);
                break;

        }
        this.Result = result;
    }

    private AmicableResult(int status, Exception? exception, T result)
    {
        this.Status = status;
        this.Exception = exception;
        this.Result = result;
    }

    public int Status { get; }

    [MemberNotNullWhen(true, nameof(Result))]
    public bool IsSuccess => this.Exception == null && this.Status >= 0;

    [MemberNotNullWhen(true, nameof(Exception))]
    public bool IsFaulted => this.Exception != null || this.Status < 0;

    public bool IsCancelled => this.Exception is TaskCanceledException;

    public Exception? Exception { get; }

    /// <summary>
    /// The return value depends only on Result being non-null, not on IsSuccess. For a value type T
    /// even a failure yields a boxed default such as 0 and returns true, while a successful
    /// reference result holding null returns false.
    /// </summary>
    public bool TryGetPayload([NotNullWhen(true)] out object? payload)
    {
        payload = this.Result;
        return this.Result != null;
    }

    /// <summary>
    /// Follows the same merging rule as the non-generic Combine. Two failures become status -1 with
    /// an AggregateException of their exceptions and a default Result.
    /// </summary>
    public AmicableResult<T> Combine(AmicableResult<T> source)
    {
        if (this.IsSuccess)
            return source;
        if (source.IsSuccess)
            return this;
        List<Exception> exs = [];
        if (this.Exception != null)
            exs.Add(this.Exception);
        if (source.Exception != null)
            exs.Add(source.Exception);
        return exs.Count > 0 ? Failure(new AggregateException(exs)) : Failure();
    }
    public T? Result { get; }

    public static AmicableResult<T> From(T result) => new(0, (Exception?)null, result);
    /// <summary>
    /// Status 0 with a non-null exception still makes IsSuccess false, since both conditions are
    /// checked.
    /// </summary>
    public static AmicableResult<T> From(Exception? exception, T result) => new(0, exception, result);
    public static AmicableResult<T> Failure() => new(-1, (Exception?)null, default);
    public static AmicableResult<T> Failure(int errorCode) => new(errorCode == 0 ? -1 : (errorCode > 0 ? -errorCode : errorCode), (Exception?)null, default);
    public static AmicableResult<T> Failure(Exception exception) => new(-1, exception, default);
    public static AmicableResult<T> Failure(IEnumerable<Exception> exceptions) => new(-1, exceptions, default);
    public static AmicableResult<T> Failure(int errorCode, Exception exception) => new(errorCode == 0 ? -1 : (errorCode > 0 ? -errorCode : errorCode), exception, default);
    public static AmicableResult<T> Failure(int errorCode, IEnumerable<Exception> exceptions) => new(errorCode == 0 ? -1 : (errorCode > 0 ? -errorCode : errorCode), exceptions, default);
    public static AmicableResult<T> Failure(string message) => new(-1, new GeneralException(message, null), default);
    public static AmicableResult<T> Failure(int errorCode, string message) => new(errorCode == 0 ? -1 : (errorCode > 0 ? -errorCode : errorCode), new GeneralException(message, null), default);
    public static AmicableResult<T> Failure(string message, Exception exception) => new(-1, new GeneralException(message, exception), default);
    public static AmicableResult<T> Failure(int errorCode, string message, Exception exception) => new(errorCode == 0 ? -1 : (errorCode > 0 ? -errorCode : errorCode), new GeneralException(message, exception), default);
    /// <summary>
    /// Copies only status and exception. AmicableResult.From calls it only after IsSuccess was
    /// false; a source that had succeeded would give a successful result whose Result is default.
    /// </summary>
    public static AmicableResult<T> Failure<TS>(AmicableResult<TS> source) => new(source.Status, source.Exception, default);
    public static AmicableResult<T> Cancel() => Cancel("The task is cancelled.");
    /// <summary>
    /// Status 2 is non-negative, so the result is faulted only through its TaskCanceledException.
    /// </summary>
    public static AmicableResult<T> Cancel(string message) => new(2, new TaskCanceledException(message), default);

    /// <summary>
    /// Cancellation is checked first because a cancelled result is also faulted, and it maps to
    /// AmicableResult.Cancel() with the default message rather than the original exception. A fault
    /// keeps its exception but its status becomes -1, and a success drops Result.
    /// </summary>
    public static implicit operator AmicableResult(AmicableResult<T> result)
    {
        if (result.IsCancelled)
            return AmicableResult.Cancel();
        if (result.IsFaulted)
            return AmicableResult.Failure(result.Exception);
        return AmicableResult.Succeed();
    }
}
