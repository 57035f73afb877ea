/*
 * Builds a string from IConnectionInfo, parses strings back, and exposes ConnectionInfoPart
 * definitions.
 */
namespace Evmedex.Data;

public interface IConnectionStringBuilder
{
    ConnectionInfoPart[] Parts { get; }
    string Build(IConnectionInfo connectionInfo);
    IConnectionInfo Parse(string connectionString);
}
