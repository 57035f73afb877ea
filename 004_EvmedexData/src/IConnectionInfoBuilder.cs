/*
 * Collects connection settings through setters that each return IConnectionInfoBuilder, so calls
 * can chain. Named setters cover host, port, database, server, credentials, path, read-only flag,
 * timeout, group id, topics, URL and API key.
 */
namespace Evmedex.Data;

public interface IConnectionInfoBuilder
{
    IConnectionInfoBuilder SetHost(string host);
    IConnectionInfoBuilder SetPort(int port);

    IConnectionInfoBuilder SetDatabase(string database);

    IConnectionInfoBuilder SetServer(string server);

    IConnectionInfoBuilder SetUser(string user);
    IConnectionInfoBuilder SetPassword(string password);
    IConnectionInfoBuilder SetCipherPassword(string cipherPassword);

    IConnectionInfoBuilder SetPath(string path);

    IConnectionInfoBuilder SetReadOnly(bool readOnly);
    IConnectionInfoBuilder SetTimeout(int timeout);

    IConnectionInfoBuilder SetGroupId(string groupId);
    IConnectionInfoBuilder SetTopics(string[] topics);

    IConnectionInfoBuilder SetUrl(string url);
    IConnectionInfoBuilder SetAPIKey(string apiKey);

    /// <summary>
    /// These generic overloads accept any key paired with a string, int, bool or string array
    /// value.
    /// </summary>
    IConnectionInfoBuilder SetProperty(string key, string value);
    IConnectionInfoBuilder SetProperty(string key, int value);
    IConnectionInfoBuilder SetProperty(string key, bool value);
    IConnectionInfoBuilder SetProperty(string key, string[] value);
}
