/*
 * Actions applied to an executor when a session runs. The empty action adds nothing. The
 * parameterized action resolves a type name through the connection's modeler, parses the stored
 * text with that type, and adds the typed value as one parameter.
 */
using System;
using Evmedex.Data.Modelling;

namespace Evmedex.Data;

/// <summary>
/// 会话器操作。
/// </summary>
abstract class SessionAction
{
    /// <summary>
    /// 会话器执行时的操作。
    /// </summary>
    public abstract void OnExecutor(IExecutor executor);
}

/// <summary>
/// 空的会话器操作。
/// </summary>
sealed class EmptySessionAction : SessionAction
{
    /// <inheritdoc />
    public override void OnExecutor(IExecutor executor)
    {
    }
}

/// <summary>
/// 参数化会话器操作。
/// </summary>
sealed class ParameterizeSessionAction : SessionAction
{
    public ParameterizeSessionAction(IModeler modeler, string? type, string value)
    {
        Modeler = modeler;
        Type = type;
        Value = value;
    }

    /// <summary>
    /// 数据提供程序。
    /// </summary>
    public IModeler Modeler { get; }

    /// <summary>
    /// 数据列类型。
    /// </summary>
    public string? Type { get; }

    /// <summary>
    /// 参数值。
    /// </summary>
    public string Value { get; }

    /// <inheritdoc />
    public override void OnExecutor(IExecutor executor)
    {
        var r = Modeler.ResolveDataType(Type, false, false);
        if (r.IsSuccess)
        {
            // Text that the resolved type cannot parse throws InvalidCastException naming both the
            // value and the type.
            if (r.Result.TryParseValue(Value, out var v))
            {
                executor.AddParameter(v);
            }
            else
            {
                throw new InvalidCastException($"给定的值{Value}无法与指定的类型{Type}匹配");
            }
        }
        else
        {
            // A failed type resolution throws the exception carried by the result.
            throw r.Exception!;
        }
    }
}
