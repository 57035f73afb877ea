/*
 * Describes one connection part: key, title, part type, object key and sensitivity flag.
 */
namespace Evmedex.Data;

public interface IConnectionInfoPartLayout
{
    string Key { get; }
    string Title { get; }
    ConnectionInfoPartType PartType { get; }
    string ObjectKey { get; }
    bool IsSensitive { get; }
}
