/*
 * Typed HTTP response wrappers: each shares StatusCode and exposes its body as a JsonDocument, an
 * HTML reader, an XmlDocument or a DownloadableResult.
 */
using System.Net;
using System.Text.Json;
using System.Xml;

namespace Evmedex.Data;

public interface IHttpResponse
{
    HttpStatusCode StatusCode { get; }
}

public interface IJsonResponse : IHttpResponse
{
    JsonDocument Document { get; }
}

public interface IHTMLResponse : IHttpResponse
{
    IHTMLReader Reader { get; }
}

public interface IXMLResponse : IHttpResponse
{
    XmlDocument Document { get; }
}

public interface IFileResponse : IHttpResponse
{
    DownloadableResult Document { get; }
}
