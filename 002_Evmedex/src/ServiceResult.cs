/*
 * Two immutable outcome types for business operations. The non-generic ServiceResult holds a
 * success flag with an optional context name and message, offers Succeed and Fail factories and a
 * shared successful Default, and provides Combine to merge several outcomes into one.
 * ServiceResult<T> holds a flag, a message and a typed result, built through From for success and
 * Fail for failure, with or without a result. Both keep their state in readonly fields set only by
 * private constructors.
 */
using System.Text;

namespace Evmedex
{
    /// <summary>表示一项业务操作的返回结果。</summary>
    public sealed class ServiceResult
    {
        /// <summary>表示一项业务成功的结果。</summary>
        public static readonly ServiceResult Default = new ServiceResult
        (
            true
          , null
          , null
        );

        /// <summary>
        /// Readonly and set only by the private constructor, so Default and every factory result
        /// keep their values for their whole lifetime.
        /// </summary>
        private readonly bool _Success;
        private readonly string _Context;
        private readonly string _Message;

        private ServiceResult(bool success, string context, string message)
        {
            _Success = success;
            _Context = context;
            _Message = message;
        }

        /// <summary>是否成功。</summary>
        /// <value><see langword="true" /> 如果成功；否则为<see langword="false" />。</value>
        public bool Success => _Success;
        
        /// <summary>上下文名称。</summary>
        /// <value>上下文名称。</value>
        public string Context => _Context;

        /// <summary>消息。</summary>
        /// <value>消息。</value>
        public string Message => _Message;

        #region Operators

        /// <summary>生成业务成功的结果。</summary>
        /// <param name="message">要放置在返回消息属性上的值。</param>
        /// <returns>表示生成的业务成功的结果的 <see cref="ServiceResult" />。</returns>
        public static ServiceResult Succeed(string message) => new ServiceResult(true, null, message);

        /// <summary>生成业务成功的结果。</summary>
        /// <param name="context">要放置在返回结果属性上的值。</param>
        /// <param name="message">要放置在返回消息属性上的值。</param>
        /// <returns>表示生成的业务成功的结果的 <see cref="ServiceResult" />。</returns>
        public static ServiceResult Succeed(string context, string message) => new ServiceResult(true, context, message);

        /// <summary>生成业务失败的结果。</summary>
        /// <param name="message">要放置在返回消息属性上的值。</param>
        /// <returns>表示生成的业务失败的结果的 <see cref="ServiceResult" />。</returns>
        public static ServiceResult Fail(string message) => new ServiceResult(false, null, message);

        /// <summary>生成业务失败的结果。</summary>
        /// <param name="context">要放置在返回结果属性上的值。</param>
        /// <param name="message">要放置在返回消息属性上的值。</param>
        /// <returns>表示生成的业务失败的结果的 <see cref="ServiceResult" />。</returns>
        public static ServiceResult Fail(string context, string message) => new  ServiceResult(false, context, message);
        /// <summary>合并多个业务操作结果</summary>
        /// <param name="results">多个业务操作结果</param>
        /// <returns>合并后的业务操作结果</returns>
        public static ServiceResult Combine(params ServiceResult[] results)
        {
            // Null or empty input yields the shared Default: a success with no context and no
            // message.
            if (results == null || results.Length == 0) return ServiceResult.Default;
            // A single input is returned as is and keeps its context. Results merged below always
            // have a null context.
            if (results.Length == 1) return results[0];
            // Success is the logical AND of all flags: one failing input makes the merged result
            // fail.
            bool success = true;
            StringBuilder sb = new StringBuilder();
            foreach (ServiceResult result in results)
            {
                if (!result.Success)
                {
                    success = false;
                }
                // Each non-empty message is followed by a line break, so messages "a" and "b"
                // merge into "a", newline, "b", newline. Inputs with null or empty messages add
                // nothing.
                if (!string.IsNullOrEmpty(result.Message))
                {
                    sb.AppendLine(result.Message);
                }
            }
            // The merged message is an empty string, not null, when no input had a message.
            return new ServiceResult(success, null, sb.ToString());
        }

        #endregion
    }

    /// <summary>表示一项业务操作的返回结果。</summary>
    public sealed class ServiceResult<T>
    {

        private readonly bool _Success;
        private readonly string _Message;
        private readonly T _Result;


        /// <summary>
        /// Success constructor used by From; Message stays null.
        /// </summary>
        private ServiceResult(T result)
        {
            _Success = true;
            _Result = result;
        }
        /// <summary>
        /// Used by Fail(result, message), which keeps a result alongside the failure flag.
        /// </summary>
        private ServiceResult(bool success, T result, string message)
        {
            _Success = success;
            _Result = result;
            _Message = message;
        }
        /// <summary>
        /// Used by Fail(message); Result stays default for T.
        /// </summary>
        private ServiceResult(string message)
        {
            _Success = false;
            _Message = message;
        }
        /// <summary>是否成功。</summary>
        /// <value><see langword="true" /> 如果成功；否则为<see langword="false" />。</value>
        public bool Success => _Success;

        /// <summary>操作结果。</summary>
        /// <value>操作结果。</value>
        public T Result => _Result;

        /// <summary>消息。</summary>
        /// <value>消息。</value>
        public string Message => _Message;


        /// <summary>创建一个 <see cref="ServiceResult{T}" /> 实例。</summary>
        /// <param name="result">操作结果。</param>
        /// <returns>创建后的 <see cref="ServiceResult{T}" /> 实例。</returns>
        public static ServiceResult<T> From(T result) => new ServiceResult<T>(result);

        /// <summary>创建一个表示失败结果的 <see cref="ServiceResult{T}" /> 实例。</summary>
        /// <param name="result">操作结果。</param>
        /// <param name="message">失败原因。错误消息。</param>
        /// <returns>创建后的 <see cref="ServiceResult{T}" /> 实例。</returns>
        public static ServiceResult<T> Fail(T result, string message) => new ServiceResult<T>(false, result, message);

        /// <summary>创建一个表示失败结果的 <see cref="ServiceResult{T}" /> 实例。</summary>
        /// <param name="message">失败原因。错误消息。</param>
        /// <returns>创建后的 <see cref="ServiceResult{T}" /> 实例。</returns>
        public static ServiceResult<T> Fail(string message) => new ServiceResult<T>(message);

    }
}
