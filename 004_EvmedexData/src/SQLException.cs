namespace Evmedex.Data;

/// <summary>
/// 自定义SQL异常类型
/// </summary>
public class SQLException : Exception
{
    /// <summary>
    /// The internal constructor means this exception can only be thrown from inside this assembly.
    /// </summary>
    internal SQLException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
