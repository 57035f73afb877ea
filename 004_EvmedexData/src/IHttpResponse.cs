/*
 * Base response view; the JSON, XML, HTML and file responses all inherit StatusCode from it.
 */
using System.Net;

namespace Evmedex.Data;

/// <summary>
/// HTTPを利用して、何らかのリソースを受信した時の結果のビューです
/// </summary>
public interface IHttpResponse
{
    HttpStatusCode StatusCode { get; }
}
