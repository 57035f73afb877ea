/*
 * Configures one HTTP request, since AddHeader, AddParameter and SetBodyAsJson each return the
 * loader and can chain. Get and Post map the typed response through a delegate and return
 * AmicableResult<T>. RunGet and RunPost take an Action instead and return a plain AmicableResult.
 * Each of these has an async form with an optional CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data;

public interface IHttpLoader<TResponse> where TResponse : IHttpResponse
{
    IHttpLoader<TResponse> AddHeader(string name, string value);
    IHttpLoader<TResponse> AddParameter(string name, object? value);
    IHttpLoader<TResponse> SetBodyAsJson(object? value);

    AmicableResult<T> Get<T>(System.Func<TResponse, T> reading);
    Task<AmicableResult<T>> GetAsync<T>(System.Func<TResponse, T> reading, CancellationToken cancellationToken = default);

    AmicableResult<T> Post<T>(System.Func<TResponse, T> reading);
    Task<AmicableResult<T>> PostAsync<T>(System.Func<TResponse, T> reading, CancellationToken cancellationToken = default);

    
    AmicableResult RunGet(System.Action<TResponse> reading);
    Task<AmicableResult> RunGetAsync(System.Action<TResponse> reading, CancellationToken cancellationToken = default);

    AmicableResult RunPost(System.Action<TResponse> reading);
    Task<AmicableResult> RunPostAsync(System.Action<TResponse> reading, CancellationToken cancellationToken = default);
}
