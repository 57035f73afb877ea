/*
 * Defines sealed result wrappers that pair a status and exception information, both held by the
 * AmicableResult base, with one, two or three typed payload parts. Instances are built only
 * through static factories. From passes status 0 and keeps the payload. The failure factories pass
 * 1, a caller-supplied error code, or -1 for the parameterless single-payload Failure, and they
 * leave payload parts at default, though the header-taking overloads keep the header. Cancel
 * passes 2 and wraps an optional message in a TaskCanceledException. Payload properties are
 * get-only, so they cannot be reassigned after construction.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evmedex
{
    /// <summary>
    /// 通用操作结果，统合接口、RPC、服务等一系列操作的反馈。
    /// </summary>
    public sealed class AmicableResult<T> : AmicableResult
    {
        /// <summary>
        /// Builds a result that carries a sequence of exceptions. The Failure overloads taking
        /// IEnumerable&lt;Exception&gt; route here, forwarding status and exceptions unchanged to
        /// the base constructor.
        /// </summary>
        private AmicableResult(int status, IEnumerable<Exception> exceptions, T result)
            : base(status, exceptions)
        {
            // Stored for every status. Failure and Cancel factories pass default, so on those
            // paths Result is null for reference types and zero-like for value types.
            Result = result;
        }

        /// <summary>
        /// Single-exception constructor used by From, Cancel and most Failure overloads. A bare
        /// null would match both this and the sequence overload, so those callers cast null to
        /// Exception to choose this one at compile time.
        /// </summary>
        private AmicableResult(int status, Exception exception, T result)
            : base(status, exception)
        {
            Result = result;
        }

        /// <summary>
        /// 操作的结果集，仅成功时有效。
        /// </summary>
        public T Result { get; }

        /// <summary>获取操作的结果。</summary>
        /// <returns>操作的结果。</returns>
        public override object GetResult()
        {
            // Returns Result boxed as object, so code holding only the base type can read the
            // payload without knowing T. A value-type T is boxed on each call.
            return Result;
        }

        #region From 成功

        /// <summary>生成包括异常、结果集的操作结果实例。</summary>
        /// <returns>生成的操作结果实例。</returns>
        public static AmicableResult<T> From(T result) => new(0, (Exception)null, result);

        /// <summary>生成包括异常、结果集的操作结果实例。</summary>
        /// <returns>生成的操作结果实例。</returns>
        public static AmicableResult<T> From(Exception exception, T result) => new(0, exception, result);

        #endregion

        #region 失败

        /// <summary>生成操作失败的结果实例。</summary>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<T> Failure() => new(-1, (Exception)null, default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="errorCode">错误编码</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<T> Failure(int errorCode) => new(errorCode, (Exception)null, default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="exception">操作异常。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<T> Failure(Exception exception) => new(1, exception, default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="exceptions">操作异常集。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<T> Failure(IEnumerable<Exception> exceptions) => new(1, exceptions, default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="errorCode">错误编码</param>
        /// <param name="exception">操作异常。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<T> Failure(int errorCode, Exception exception) => new(errorCode, exception, default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="errorCode">错误编码</param>
        /// <param name="exceptions">操作异常集。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<T> Failure(int errorCode, IEnumerable<Exception> exceptions) => new(errorCode, exceptions, default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="message">错误消息。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<T> Failure(string message) => new(1, new GeneralException(message), default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="errorCode">错误编码。</param>
        /// <param name="message">错误消息。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<T> Failure(int errorCode, string message) => new(errorCode, new GeneralException(message), default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="message">错误消息。</param>
        /// <param name="exception">操作异常。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<T> Failure(string message, Exception exception) => new(1, new GeneralException(message, exception), default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="errorCode">错误编码。</param>
        /// <param name="message">错误消息。</param>
        /// <param name="exception">操作异常。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<T> Failure(int errorCode, string message, Exception exception) => new(errorCode, new GeneralException(message, exception), default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <typeparam name="TS">原操作的结果集类型。</typeparam>
        /// <param name="source">原操作。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<T> Failure<TS>(AmicableResult<TS> source) => new(source.Status, source.Exception, default);

        #endregion

        #region 取消

        /// <summary>生成操作被取消的结果实例。</summary>
        /// <returns>生成的操作被取消的结果实例。</returns>
        public static AmicableResult<T> Cancel() => new(2, (Exception)null, default);

        /// <summary>生成操作被取消的结果实例。</summary>
        /// <param name="message">取消的原因。</param>
        /// <returns>生成的操作认为被取消的结果实例。</returns>
        public static AmicableResult<T> Cancel(string message) => new(2, new TaskCanceledException(message), default);

        #endregion
    }

    /// <summary>
    /// 通用操作结果，统合接口、RPC、服务等一系列操作的反馈。
    /// </summary>
    public sealed class AmicableResult<THeader, TBody> : AmicableResult
    {
        /// <summary>
        /// The only constructor of the header/body form. The int named success is the status
        /// forwarded to the base: 0 from From, 1 from Failure, 2 from Cancel. With a single
        /// constructor there is no overload ambiguity, which is why these factories pass a plain
        /// null exception.
        /// </summary>
        private AmicableResult(int success, Exception exception, THeader header, TBody body)
            : base(success, exception)
        {
            // Failure(header) and Failure(header, exception) keep the header even though the
            // status marks a failure. Body is default for every factory except From.
            Header = header;
            Body = body;
        }

        /// <summary>
        /// 操作的结果集『头』，仅成功时有效。
        /// </summary>
        public THeader Header { get; }

        /// <summary>
        /// 操作的结果集『体』，仅成功时有效。
        /// </summary>
        public TBody Body { get; }

        /// <summary>生成包括异常、结果集的操作结果实例。</summary>
        /// <returns>生成的操作结果实例。</returns>
        public static AmicableResult<THeader, TBody> From(THeader header, TBody body) => new(0, null, header, body);

        /// <summary>生成包括异常、结果集的操作结果实例。</summary>
        /// <returns>生成的操作结果实例。</returns>
        public static AmicableResult<THeader, TBody> From(Exception exception, THeader header, TBody body) => new(0, exception, header, body);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<THeader, TBody> Failure() => new(1, null, default, default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="header">操作的结果集『头』。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<THeader, TBody> Failure(THeader header) => new(1, null, header, default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="exception">操作异常。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<THeader, TBody> Failure(Exception exception) => new(1, exception, default, default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="header">操作的结果集『头』。</param>
        /// <param name="exception">操作异常。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<THeader, TBody> Failure(THeader header, Exception exception) => new(1, exception, header, default);

        #region 取消

        /// <summary>生成操作被取消的结果实例。</summary>
        /// <returns>生成的操作被取消的结果实例。</returns>
        public static AmicableResult<THeader, TBody> Cancel() => new(2, null, default, default);

        /// <summary>生成操作被取消的结果实例。</summary>
        /// <param name="message">取消的原因。</param>
        /// <returns>生成的操作认为被取消的结果实例。</returns>
        public static AmicableResult<THeader, TBody> Cancel(string message) => new(2, new TaskCanceledException(message), default, default);

        #endregion

    }

    /// <summary>
    /// 通用操作结果，统合接口、RPC、服务等一系列操作的反馈。
    /// </summary>
    public sealed class AmicableResult<THeader, TBody, TFooter> : AmicableResult
    {
        /// <summary>
        /// Same status scheme as the header/body form (0 from From, 1 from Failure, 2 from Cancel),
        /// with Footer as a third payload part.
        /// </summary>
        private AmicableResult(int success, Exception exception, THeader header, TBody body, TFooter footer)
            : base(success, exception)
        {
            // Header survives the header-taking Failure overloads. Body and Footer are default on
            // every failure and cancel path.
            Header = header;
            Body = body;
            Footer = footer;
        }

        /// <summary>
        /// 操作的结果集『头』，仅成功时有效。
        /// </summary>
        public THeader Header { get; }

        /// <summary>
        /// 操作的结果集『体』，仅成功时有效。
        /// </summary>
        public TBody Body { get; }

        /// <summary>
        /// 操作的结果集『尾』，仅成功时有效。
        /// </summary>
        public TFooter Footer { get; }

        /// <summary>生成包括异常、结果集的操作结果实例。</summary>
        /// <returns>生成的操作结果实例。</returns>
        public static AmicableResult<THeader, TBody, TFooter> From(THeader header, TBody body, TFooter footer) => new(0, null, header, body, footer);

        /// <summary>生成包括异常、结果集的操作结果实例。</summary>
        /// <returns>生成的操作结果实例。</returns>
        public static AmicableResult<THeader, TBody, TFooter> From(Exception exception, THeader header, TBody body, TFooter footer) => new(0, exception, header, body, footer);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<THeader, TBody, TFooter> Failure() => new(1, null, default, default, default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="header">操作的结果集『头』。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<THeader, TBody, TFooter> Failure(THeader header) => new(1, null, header, default, default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="exception">操作异常。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<THeader, TBody, TFooter> Failure(Exception exception) => new(1, exception, default, default, default);

        /// <summary>生成操作失败的结果实例。</summary>
        /// <param name="header">操作的结果集『头』。</param>
        /// <param name="exception">操作异常。</param>
        /// <returns>生成的操作失败的结果实例。</returns>
        public static AmicableResult<THeader, TBody, TFooter> Failure(THeader header, Exception exception) => new(1, exception, header, default, default);

        #region 取消

        /// <summary>生成操作被取消的结果实例。</summary>
        /// <returns>生成的操作被取消的结果实例。</returns>
        public static AmicableResult<THeader, TBody, TFooter> Cancel() => new(2, null, default, default, default);

        /// <summary>生成操作被取消的结果实例。</summary>
        /// <param name="message">取消的原因。</param>
        /// <returns>生成的操作认为被取消的结果实例。</returns>
        public static AmicableResult<THeader, TBody, TFooter> Cancel(string message) => new(2, new TaskCanceledException(message), default, default, default);

        #endregion
    }
}
