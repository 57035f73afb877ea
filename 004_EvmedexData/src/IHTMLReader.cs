using System;
using System.Text;

namespace Evmedex.Data;

/// <summary>
/// 一つずつHTMLの要素を読む機能を持ちます
/// </summary>
public interface IHTMLReader : IDisposable
{
    Encoding Encoding { get; }

    string? BaseURL { get; }

    /// <summary>
    /// 次のタグを読みます
    /// </summary>
    /// <returns>もし次のタグがあったらtrue</returns>
    bool Read();

    /// <summary>
    /// 現在行目を表すオブジェクトを返します
    /// </summary>
    IHTMLNode? Current { get; }
}
