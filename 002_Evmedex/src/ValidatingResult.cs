/*
 * Immutable validation outcome that pairs an InvalidateKind with a message. It is created through
 * a shared Success instance or through per-kind factories, and printed as the kind's label in
 * brackets followed by the message. The label comes from a name array indexed by the kind's
 * integer value.
 */
namespace Evmedex {
    /// <summary>数据校验结果</summary>
    public sealed class ValidatingResult
    {
        /// <summary>
        /// Indexed by (int)Kind in ToString, so the entry order must follow the enum's numeric
        /// values. A kind outside 0 to 4 makes ToString throw IndexOutOfRangeException.
        /// </summary>
        private static readonly string[] InvalidateKindNames = new string[] { "无错误", "错误", "警告", "提示", "信息" };
        /// <summary>数据校验通过对象</summary>
        public static readonly ValidatingResult Success = new ValidatingResult(InvalidateKind.None);

        /// <summary>
        /// Private, so kinds and messages come only from the factories. Success is the shared
        /// instance built without a message.
        /// </summary>
        private ValidatingResult(InvalidateKind kind, string message = null)
        {
            Kind = kind;
            Message = message;
        }
        /// <summary>无效类别</summary>
        /// <value>无效类别</value>
        public InvalidateKind Kind { get; private set; }

        /// <summary>无效原由</summary>
        /// <value>无效原由</value>
        public string Message { get; private set; }


        /// <summary>返回表示当前数据校验结果实例的字符串</summary>
        /// <returns>
        /// 表示当前 <see cref="T:Evmedex.ValidatingResult" /> 实例的字符串。
        /// </returns>
        public override string ToString()
        {
            // A null message prints only the bracketed label, because string.Format renders null
            // as empty.
            return string.Format("【{0}】{1}", InvalidateKindNames[(int)Kind], Message);
        }

        /// <summary>使用错误消息创建发生了<see cref="InvalidateKind.Error"/>不可恢复错误的数据校验结果实例</summary>
        /// <param name="message">错误消息</param>
        /// <returns>创建后的数据校验结果实例</returns>
        public static ValidatingResult Error(string message)
        {
            // Each kind-specific factory creates a new instance per call; unlike Success, these
            // are not shared.
            return new ValidatingResult(InvalidateKind.Error, message);
        }

        /// <summary>使用错误消息创建发生了<see cref="InvalidateKind.Warning"/>需谨慎的错误的数据校验结果实例</summary>
        /// <param name="message">错误消息</param>
        /// <returns>创建后的数据校验结果实例</returns>
        public static ValidatingResult Warning(string message)
        {
            return new ValidatingResult(InvalidateKind.Warning, message);
        }

        /// <summary>使用错误消息创建发生了<see cref="InvalidateKind.Hint"/>有瑕疵建议修改的数据校验结果实例</summary>
        /// <param name="message">错误消息</param>
        /// <returns>创建后的数据校验结果实例</returns>
        public static ValidatingResult Hint(string message)
        {
            return new ValidatingResult(InvalidateKind.Hint, message);
        }

        /// <summary>使用错误消息创建发生了<see cref="InvalidateKind.Info"/>需知晓的提示的数据校验结果实例</summary>
        /// <param name="message">错误消息</param>
        /// <returns>创建后的数据校验结果实例</returns>
        public static ValidatingResult Info(string message)
        {
            return new ValidatingResult(InvalidateKind.Info, message);
        }

        /// <summary>使用错误类型和错误消息创建一个无效的数据校验结果实例</summary>
        /// <param name="kind">无效类别</param>
        /// <param name="message">无效原由</param>
        /// <returns>创建后的数据校验结果实例</returns>
        public static ValidatingResult Result(InvalidateKind kind, string message)
        {
            // Accepts any kind, including None, so a None result carrying a message can exist
            // apart from the shared Success.
            return new ValidatingResult(kind, message);
        }
    }
}
