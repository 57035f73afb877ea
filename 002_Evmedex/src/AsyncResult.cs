using System;
using System.Threading.Tasks;

namespace Evmedex
{
    /// <summary>
    /// 表示异步操作结果的对象
    /// </summary>
    public class AsyncResult
    {
        /// <summary>
        /// Base constructor for every result shape. The status code sets the state: 0 is success,
        /// any negative value is a fault, and 2 is cancellation. Any other positive value reads as
        /// neither success, fault nor cancellation.
        /// </summary>
        protected AsyncResult(int success, Exception exception)
        {
            // Stored exactly as given. The Failure(int...) factories turn codes into negative
            // numbers.
            Success = success;
            Exception = exception;
        }

        /// <summary>
        /// 运行状态码
        /// </summary>
        protected int Success { get; }

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccess => Success == 0;

        /// <summary>
        /// 是否错误
        /// </summary>
        public bool IsFaulted => Success < 0;

        /// <summary>
        /// 是否被取消
        /// </summary>
        public bool IsCancelled => Success == 2;

        /// <summary>
        /// 失败时的异常信息
        /// </summary>
        public Exception Exception { get; }

        /// <summary>
        /// Shared success instance with no exception. Because the object is immutable, one instance
        /// can be handed out any number of times.
        /// </summary>
        public static readonly AsyncResult Default = new AsyncResult(0, null);

        /// <summary>
        /// 创建成功的<see cref="AsyncResult"/>对象
        /// </summary>
        public static AsyncResult Succeed() => new AsyncResult(0, null);

        /// <summary>
        /// 创建成功的<see cref="AsyncResult"/>对象
        /// </summary>
        /// <param name="exception">异常信息</param>
        public static AsyncResult Succeed(Exception exception) => new AsyncResult(0, exception);

        /// <summary>
        /// 创建失败的<see cref="AsyncResult"/>对象
        /// </summary>
        public static AsyncResult Failure() => new AsyncResult(-1, null);

        /// <summary>
        /// 创建失败的<see cref="AsyncResult"/>对象
        /// </summary>
        /// <param name="errorCode">错误码</param>
        public static AsyncResult Failure(int errorCode)
            => new AsyncResult(

                errorCode == 0 ? -1 : (errorCode > 0 ? -errorCode : errorCode),

                null

                );

        /// <summary>
        /// 创建失败的<see cref="AsyncResult"/>对象
        /// </summary>
        /// <param name="exception">异常信息</param>
        public static AsyncResult Failure(Exception exception) => new AsyncResult(-1, exception);

        /// <summary>
        /// 创建失败的<see cref="AsyncResult"/>对象
        /// </summary>
        /// <param name="message">异常消息</param>
        public static AsyncResult Failure(string message) => new AsyncResult(-1, new GeneralException(message, null));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult"/>对象
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="message">异常消息</param>
        public static AsyncResult Failure(int errorCode, string message)
            => new AsyncResult(

                errorCode == 0 ? -1 : (errorCode > 0 ? -errorCode : errorCode),
                
                new GeneralException(message, null)

                );

        /// <summary>
        /// 创建失败的<see cref="AsyncResult"/>对象
        /// </summary>
        /// <param name="message">异常消息</param>
        /// <param name="exception">异常信息</param>
        public static AsyncResult Failure(string message, Exception exception) => new AsyncResult(-1, new GeneralException(message, exception));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult"/>对象
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="message">异常消息</param>
        /// <param name="exception">异常信息</param>
        public static AsyncResult Failure(int errorCode, string message, Exception exception)
            => new AsyncResult(

                errorCode == 0 ? -1 : (errorCode > 0 ? -errorCode : errorCode),

                new GeneralException(message, exception)

                );

        /// <summary>
        /// 创建失败被取消的<see cref="AsyncResult"/>对象
        /// </summary>
        public static AsyncResult Cancel() => new AsyncResult(2, null);

        /// <summary>
        /// 创建失败被取消的<see cref="AsyncResult"/>对象
        /// </summary>
        /// <param name="message">异常消息</param>
        public static AsyncResult Cancel(string message) => new AsyncResult(2, new TaskCanceledException(message));

        /// <summary>
        /// 创建具有指定返回值的成功的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        /// <param name="result">返回值</param>
        /// <typeparam name="T">返回值类型</typeparam>
        public static AsyncResult<T> From<T>(T result) => AsyncResult<T>.From(result);

        /// <summary>
        /// 从当前通用结果对象中创建具有指定返回值的成功的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        /// <param name="result">异步任务的返回结果</param>
        /// <param name="converter">转换返回结果的方法</param>
        /// <typeparam name="T">返回值类型</typeparam>
        public static AsyncResult<T> From<TS, T>(AsyncResult<TS> result, Func<TS, T> converter)
            => result.IsSuccess ? AsyncResult<T>.From(converter(result.Result)) : AsyncResult<T>.Failure(result);
    }

    /// <summary>
    /// 表示结果包含一个参数的异步对象
    /// </summary>
    /// <typeparam name="T">返回值类型</typeparam>
    public sealed class AsyncResult<T> : AsyncResult
    {
        /// <summary>
        /// Private so that callers can only create results through the factories, which pair each
        /// status code with its payload. Result holds default(T) in every result that is not a
        /// success.
        /// </summary>
        private AsyncResult(int success, Exception exception, T result) : base(success, exception)
        {
            Result = result;
        }

        /// <summary>
        /// 实体
        /// </summary>
        public T Result { get; }

        /// <summary>
        /// 创建成功的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        /// <param name="result">返回值</param>
        public static AsyncResult<T> From(T result) => new AsyncResult<T>(0, null, result);

        /// <summary>
        /// 创建成功的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        /// <param name="exception">异常信息</param>
        /// <param name="result">返回值</param>
        public static AsyncResult<T> From(Exception exception, T result)
            => new AsyncResult<T>(0, exception, result);

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        public static AsyncResult<T> Failure() => new AsyncResult<T>(-1, null, default(T));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        public static AsyncResult<T> Failure(int errorCode)
            => new AsyncResult<T>(errorCode == 0 ? -1 : (errorCode > 0 ? -errorCode : errorCode), null, default(T));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        /// <param name="exception">异常信息</param>
        public static AsyncResult<T> Failure(Exception exception) => new AsyncResult<T>(-1, exception, default(T));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        /// <param name="exception">异常信息</param>
        public static AsyncResult<T> Failure(int errorCode, Exception exception) => new AsyncResult<T>(errorCode == 0 ? -1 : (errorCode > 0 ? -errorCode : errorCode), exception, default(T));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        /// <param name="message">异常消息</param>
        public static AsyncResult<T> Failure(string message) => new AsyncResult<T>(-1, new GeneralException(message, null), default(T));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="message">异常消息</param>
        public static AsyncResult<T> Failure(int errorCode, string message)
            => new AsyncResult<T>(errorCode == 0 ? -1 : (errorCode > 0 ? -errorCode : errorCode), new GeneralException(message, null), default(T));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        /// <param name="message">异常消息</param>
        /// <param name="exception">异常信息</param>
        public static AsyncResult<T> Failure(string message, Exception exception) => new AsyncResult<T>(-1, new GeneralException(message, exception), default(T));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="message">异常消息</param>
        /// <param name="exception">异常信息</param>
        public static AsyncResult<T> Failure(int errorCode, string message, Exception exception)
            => new AsyncResult<T>(errorCode == 0 ? -1 : (errorCode > 0 ? -errorCode : errorCode), new GeneralException(message, exception), default(T));

        /// <summary>
        /// 从源<see cref="AsyncResult{TS}"/>对象中创建失败的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        /// <param name="source">源<see cref="AsyncResult{TS}"/>对象</param>
        /// <typeparam name="TS">源类型</typeparam>
        public static AsyncResult<T> Failure<TS>(AsyncResult<TS> source)
            => new AsyncResult<T>(source.Success, source.Exception, default(T));

        /// <summary>
        /// 创建失败被取消的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        public static AsyncResult<T> Cancel() => new AsyncResult<T>(2, null, default(T));

        /// <summary>
        /// 创建失败被取消的<see cref="AsyncResult{T}"/>对象
        /// </summary>
        /// <param name="message">异常消息</param>
        public static AsyncResult<T> Cancel(string message) => new AsyncResult<T>(2, new TaskCanceledException(message), default(T));
    }

    /// <summary>
    /// 表示结果包含两个参数的异步对象
    /// </summary>
    /// <typeparam name="THead">返回值中Head类型</typeparam>
    /// <typeparam name="TBody">返回值中Body类型</typeparam>
    public sealed class AsyncResult<THead, TBody> : AsyncResult
    {
        /// <summary>
        /// Same status code rules as the base. Failure keeps Head and clears Body to
        /// default(TBody).
        /// </summary>
        private AsyncResult(int success, Exception exception, THead head, TBody body) : base(success, exception)
        {
            Head = head;
            Body = body;
        }

        /// <summary>
        /// 头信息
        /// </summary>
        public THead Head { get; }

        /// <summary>
        /// 实体
        /// </summary>
        public TBody Body { get; }

        /// <summary>
        /// 创建成功的<see cref="AsyncResult{THead, TBody}"/>对象
        /// </summary>
        public static AsyncResult<THead, TBody> From(THead head, TBody body) => new AsyncResult<THead, TBody>(0, null, head, body);

        /// <summary>
        /// 创建成功的<see cref="AsyncResult{THead, TBody}"/>对象
        /// </summary>
        public static AsyncResult<THead, TBody> From(Exception exception, THead head, TBody body)
            => new AsyncResult<THead, TBody>(0, exception, head, body);

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{THead, TBody}"/>对象
        /// </summary>
        public static AsyncResult<THead, TBody> Failure() => new AsyncResult<THead, TBody>(-1, null, default(THead), default(TBody));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{THead, TBody}"/>对象
        /// </summary>
        public static AsyncResult<THead, TBody> Failure(THead head)
            => new AsyncResult<THead, TBody>(-1, null, head, default(TBody));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{THead, TBody}"/>对象
        /// </summary>
        public static AsyncResult<THead, TBody> Failure(Exception exception) => new AsyncResult<THead, TBody>(-1, exception, default(THead), default(TBody));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{THead, TBody}"/>对象
        /// </summary>
        public static AsyncResult<THead, TBody> Failure(THead head, Exception exception) => new AsyncResult<THead, TBody>(-1, exception, head, default(TBody));

        /// <summary>
        /// 创建失败被取消的<see cref="AsyncResult{THead, TBody}"/>对象
        /// </summary>
        public static AsyncResult<THead, TBody> Cancel() => new AsyncResult<THead, TBody>(2, null, default(THead), default(TBody));

        /// <summary>
        /// 创建失败被取消的<see cref="AsyncResult{THead, TBody}"/>对象
        /// </summary>
        /// <param name="message">异常消息</param>
        public static AsyncResult<THead, TBody> Cancel(string message) => new AsyncResult<THead, TBody>(2, new TaskCanceledException(message), default(THead), default(TBody));
    }

    /// <summary>
    /// 表示结果包含三个参数的异步对象
    /// </summary>
    /// <typeparam name="THead">头信息</typeparam>
    /// <typeparam name="TBody">实体</typeparam>
    /// <typeparam name="TFooter">附加信息</typeparam>
    public sealed class AsyncResult<THead, TBody, TFooter> : AsyncResult
    {
        /// <summary>
        /// Same status code rules as the base. Failure keeps Head and sets Body and Footer to their
        /// default values.
        /// </summary>
        private AsyncResult(int success, Exception exception, THead head, TBody body, TFooter footer) : base(success, exception)
        {
            Head = head;
            Body = body;
            Footer = footer;
        }

        /// <summary>
        /// 头信息
        /// </summary>
        public THead Head { get; }

        /// <summary>
        /// 实体
        /// </summary>
        public TBody Body { get; }

        /// <summary>
        /// 附加信息
        /// </summary>
        public TFooter Footer { get; }

        /// <summary>
        /// 创建成功的<see cref="AsyncResult{THead, TBody, TFooter}"/>对象
        /// </summary>
        public static AsyncResult<THead, TBody, TFooter> From(THead head, TBody body, TFooter footer) => new AsyncResult<THead, TBody, TFooter>(0, null, head, body, footer);

        /// <summary>
        /// 创建成功的<see cref="AsyncResult{THead, TBody, TFooter}"/>对象
        /// </summary>
        public static AsyncResult<THead, TBody, TFooter> From(Exception exception, THead head, TBody body, TFooter footer)
            => new AsyncResult<THead, TBody, TFooter>(0, exception, head, body, footer);

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{THead, TBody, TFooter}"/>对象
        /// </summary>
        public static AsyncResult<THead, TBody, TFooter> Failure() => new AsyncResult<THead, TBody, TFooter>(-1, null, default(THead), default(TBody), default(TFooter));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{THead, TBody, TFooter}"/>对象
        /// </summary>
        public static AsyncResult<THead, TBody, TFooter> Failure(THead head)
            => new AsyncResult<THead, TBody, TFooter>(-1, null, head, default(TBody), default(TFooter));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{THead, TBody, TFooter}"/>对象
        /// </summary>
        public static AsyncResult<THead, TBody, TFooter> Failure(Exception exception) => new AsyncResult<THead, TBody, TFooter>(-1, exception, default(THead), default(TBody), default(TFooter));

        /// <summary>
        /// 创建失败的<see cref="AsyncResult{THead, TBody, TFooter}"/>对象
        /// </summary>
        public static AsyncResult<THead, TBody, TFooter> Failure(THead head, Exception exception) => new AsyncResult<THead, TBody, TFooter>(-1, exception, head, default(TBody), default(TFooter));

        /// <summary>
        /// 创建失败被取消的<see cref="AsyncResult{THead, TBody, TFooter}"/>对象
        /// </summary>
        public static AsyncResult<THead, TBody, TFooter> Cancel()
            => new AsyncResult<THead, TBody, TFooter>(2, null, default(THead), default(TBody), default(TFooter));

        /// <summary>
        /// 创建失败被取消的<see cref="AsyncResult{THead, TBody, TFooter}"/>对象
        /// </summary>
        /// <param name="message">异常消息</param>
        public static AsyncResult<THead, TBody, TFooter> Cancel(string message)
            => new AsyncResult<THead, TBody, TFooter>(2, new TaskCanceledException(message), default(THead), default(TBody), default(TFooter));
    }


    /// <summary>
    /// Turns an untyped result into a typed one. Success produces default(T). Failure rebuilds the
    /// exception.
    /// </summary>
    public static class AsyncResultExtension
    {
        /// <summary>
        /// 将一个通用的结果类型过渡到确定的结果类型
        /// </summary>
        /// <param name="result">通用结果</param>
        /// <typeparam name="T">返回类型</typeparam>
        public static AsyncResult<T> As<T>(this AsyncResult result)
        {
            // Status codes are not carried over. Failure is rebuilt through the Failure(string,
            // ...) or Failure(Exception) factories, which store -1, and a cancelled result through
            // Cancel.
            if (result.IsSuccess)
                return AsyncResult<T>.From(default(T));
            else if (result.IsCancelled)
                return result.Exception is null ? AsyncResult<T>.Cancel() : AsyncResult<T>.Cancel(result.Exception.Message);
            else
            {
                // 如果异常类型是通用异常类型，则可以传递原始异常，可以直接输出到日志
                if (result.Exception is GeneralException gex)
                    return AsyncResult<T>.Failure(gex.Message, gex.InnerException);
                else
                    return AsyncResult<T>.Failure(result.Exception);
            }
        }
    }
}
