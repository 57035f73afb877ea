/*
 * Exception carrying the type that cannot be binary-serialized; its Message is built from
 * SourceType.
 */
using System;

namespace Evmedex.Utils;

public sealed class SerializationException(Type sourceType) : Exception
{
    public Type SourceType { get; private set; } = sourceType;

    public override string Message
    {
        get
        {
            return $"类型{SourceType}不支持二进制串行化";
        }
    }
}
