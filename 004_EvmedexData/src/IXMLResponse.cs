/*
 * Adds a System.Xml XmlDocument to the inherited HTTP status code.
 */
using System.Xml;

namespace Evmedex.Data;

/// <summary>
/// XML形式で何らかのリソースを受信した時の結果のビューです
/// </summary>
public interface IXMLResponse : IHttpResponse
{
    XmlDocument Document { get; }
}
