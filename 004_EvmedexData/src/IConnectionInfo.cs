/*
 * Enumerates ConnectionInfoPartValue items and reads values by key, as string or object.
 */
namespace Evmedex.Data;

public interface IConnectionInfo : IEnumerable<ConnectionInfoPartValue>
{
    string? GetValue(string key);
    object? GetObject(string key);
    bool CheckKey(IConnectionInfoPartLayout layout);
}
