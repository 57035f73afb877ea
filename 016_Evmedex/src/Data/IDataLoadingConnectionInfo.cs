/*
 * Settings for one connection: id, provider name, optional comment and connection string.
 */
namespace Evmedex.Data
{
    public interface IDataLoadingConnectionInfo
    {
        string Id { get; }

        string Provider { get; }

        string? Comment { get; }

        string ConnectionString { get; }
    }
}
