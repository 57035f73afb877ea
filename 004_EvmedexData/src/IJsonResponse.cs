/*
 * Adds a System.Text.Json JsonDocument to the inherited HTTP status code.
 */
using System.Text.Json;

namespace Evmedex.Data;

/// <summary>
/// JSON形式で何らかのリソースを受信した時の結果のビューです
/// </summary>
public interface IJsonResponse : IHttpResponse
{
    JsonDocument Document { get; }
}
