/*
 * Ties a ValidatingResult to the field it concerns, given as a position name and code, and turns
 * one or many of them into message text. The instance ToString falls back to fixed text when the
 * message is null, while the static ToString writes each message on its own line.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Evmedex {
    /// <summary>对计算机世界的疑问。</summary>
    public sealed class Suspicion
    {
        /// <summary>使用指定的错误消息初始化类。</summary>
        /// <param name="posCode">疑问栏位编码。</param>
        /// <param name="pos">疑问栏位名称。</param>
        /// <param name="result">数据校验验证结果。</param>
        public Suspicion(string posCode, string pos, ValidatingResult result)
        {
            PositionCode = posCode;
            Position = pos;
            Result = result;
        }

        /// <summary>疑问上下文。</summary>
        /// <value>疑问上下文。</value>
        public string Position { get; }

        /// <summary>疑问上下文编码。</summary>
        /// <value>疑问上下文编码。</value>
        public string PositionCode { get; }
        /// <summary>数据校验验证结果。</summary>
        ///<value>数据校验验证结果。</value>
        public ValidatingResult Result { get; }

        /// <summary>返回一个表示当前对象的字符串。</summary>
        /// <returns>表标识当前对象的字符串。</returns>
        public override string ToString()
        {

            // Only the validation message is used; position, position code and kind are not part
            // of the text.
            return Result.Message ?? "Unknown error";
        }

        /// <summary>返回一个表示当前对象的字符串。</summary>
        /// <param name="suspicions">值结果。</param>
        /// <returns>表标识当前对象的字符串。</returns>
        public static string ToString(IEnumerable<Suspicion> suspicions)
        {
            // The writer appends into buildup, so reading buildup after the loop returns
            // everything written. A null message writes only a line break, with no "Unknown error"
            // fallback.
            StringBuilder buildup = new StringBuilder();
            using StringWriter writer = new StringWriter(buildup);
            // An empty sequence gives an empty string.
            foreach (Suspicion suspicion in suspicions)
            {
                writer.WriteLine(suspicion.Result.Message);
            }
            return buildup.ToString();
        }
    }
}
