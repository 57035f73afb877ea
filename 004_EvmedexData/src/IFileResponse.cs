/*
 * Adds a DownloadableResult document to the status code inherited from IHttpResponse.
 */
namespace Evmedex.Data;

/// <summary>
/// リンクを開いてファイルを受信した時の結果を取得するオブジェクト
/// </summary>
public interface IFileResponse : IHttpResponse
{
    DownloadableResult Document { get; }
}
