/*
 * Disposable transformation context with a logger and an InitializeAsync that returns an
 * AmicableResult.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Evmedex.ETL
{
    public interface ITransformationContext : IDisposable
    {
        ILogger Logger { get; }

        Task<AmicableResult> InitializeAsync();
    }
}
