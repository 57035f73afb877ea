using System;

namespace Evmedex.IO
{
    /// <summary>
    /// 当提取缓冲区某区块数据时其区块剩余空间不足抛出的异常。
    /// </summary>
    public sealed class BlockBufferException : Exception
    {
        /// <summary>
        /// Both values are byte counts kept only for Message, which is overridden, so the base
        /// constructor receives no text.
        /// </summary>
        private readonly Int32 _Actual;
        private readonly Int32 _Expected;

        /// <summary>
        /// 实例化 <see cref="BlockBufferException"/> 类的新实例。
        /// </summary>
        /// <param name="actual">区块剩余空间。</param>
        /// <param name="expected">期望的长度。</param>
        public BlockBufferException(Int32 actual, Int32 expected)
            => (_Actual, _Expected) = (actual, expected);

        /// <summary>
        /// 获取描述当前异常的消息。
        /// </summary>        
        public override string Message => $"块缓冲区剩余空间不够，期望{_Expected}字节，实际为{_Actual}字节";
    }
}
