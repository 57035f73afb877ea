/*
 * Exposes a logger and an IDataProviderFactory to settings consumers.
 */
using Evmedex.Data;
using Microsoft.Extensions.Logging;

namespace Evmedex.ETL
{
    public interface ISettingProvider
    {
        ILogger Logger { get; }

        IDataProviderFactory DataProviderFactory { get; }
    }
}
