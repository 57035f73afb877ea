/*
 * Models the names given to SQL elements. A name is either fixed from a string when the alias is
 * created, or left lazy until a provider bound through Bind makes one for the alias's kind. Each
 * alias takes a sequence number from a shared counter when it is built, and comparisons order
 * aliases by that number, so sorting follows creation order. Restrict changes the kind in place,
 * so it has to run before a lazy name is first read.
 */
using System;
using System.Threading;

namespace Evmedex.Data;

/// <summary>
/// 表示元素的别名。该类型支持隐式转换自 <c>string</c>。
/// </summary>
public abstract class Alias : IComparable<Alias>
{
    /// <summary>
    /// Shared by all instances across threads; Interlocked.Increment gives each new alias a
    /// distinct, increasing Id.
    /// </summary>
    private static int _Id;

    internal Alias(AliasKind kind = AliasKind.None)
    {
        this.Kind = kind;
        Id = Interlocked.Increment(ref _Id);
    }


    internal AliasKind Kind { get; private set; }

    internal int Id { get; }

    /// <summary>
    /// 提供类型的名称。
    /// </summary>
    public abstract string Name { get; }

    internal virtual bool Bind(IAliasProvider provider) => false;

    internal Alias Restrict(AliasKind kind)
    {
        this.Kind = kind;
        return this;
    }

    /// <summary>
    /// A null other sorts before this alias; otherwise creation order decides, e.g. Id 3 sorts
    /// after Id 2.
    /// </summary>
    public int CompareTo(Alias other)
    {
        if (other == null)
        {
            return 1;
        }
        return Id.CompareTo(other.Id);
    }

    /// <summary>
    /// 获取自动类型。
    /// </summary>
    public static Alias Auto => new LazyAlias(AliasKind.None);

    public static implicit operator Alias(string alias) => new NamedAlias(AliasKind.None, alias);
}

/// <summary>
/// 表示定义了名称的别名。
/// </summary>
internal sealed class NamedAlias : Alias
{
    public NamedAlias(AliasKind kind, string alias) : base(kind)
    {
        Name = alias;
    }

    public override string Name { get; }
}

/// <summary>
/// 表示延迟名称的别名。
/// </summary>
internal sealed class LazyAlias : Alias
{
    private IAliasProvider _Provider;
    /// <summary>
    /// Caches the first name the provider returns; binding another provider later does not clear
    /// it.
    /// </summary>
    private string _Name;

    public LazyAlias(AliasKind kind) : base(kind)
    {
    }

    internal override bool Bind(IAliasProvider provider)
    {
        // Returns whether the provider differs from the one held before; the finally block stores
        // the new provider only after that comparison is taken.
        try
        {
            return provider != _Provider;
        }
        finally
        {
            _Provider = provider;
        }
    }

    /// <summary>
    /// 别名名称。
    /// </summary>
    /// <exception cref="InvalidOperationException">未绑定别名提供器</exception>
    public override string Name => _Name ?? (_Name = _Provider?.MakeAlias(Kind)
        ?? throw new InvalidOperationException("未绑定别名提供器"));
}
