namespace Evmedex.Data;

/// <summary>
/// 文字列形式のHTMLの要素を読む機能を持ちます
/// </summary>
public interface IHTMLResponse : IHttpResponse
{
    /// <summary>
    /// The reader is IDisposable, so it should be disposed once reading is done.
    /// </summary>
    IHTMLReader Reader { get; }
}
