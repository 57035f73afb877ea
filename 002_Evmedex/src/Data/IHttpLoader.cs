/*
 * Configures an HTTP request fluently through headers, parameters and a JSON body, then sends it
 * as GET or POST. Get and Post map the typed response into a value through a callback and wrap it
 * in AmicableResult<T>. RunGet and RunPost take an action and return a plain AmicableResult. The
 * async forms take an optional cancellation token.
 */
namespace Evmedex.Data;

public interface IHttpLoader<TResponse> where TResponse : IHttpResponse
{
    /// <summary>
    /// Each setter returns the loader, so configuration calls can chain before the send call.
    /// </summary>
    IHttpLoader<TResponse> AddHeader(string name, string value);
    IHttpLoader<TResponse> AddParameter(string name, object value);
    IHttpLoader<TResponse> SetBodyAsJson(object value);

    AmicableResult<T> Get<T>(Func<TResponse, T> reading);

    Task<AmicableResult<T>> GetAsync<T>(Func<TResponse, T> reading, CancellationToken cancellationToken = default);

    AmicableResult<T> Post<T>(Func<TResponse, T> reading);

    Task<AmicableResult<T>> PostAsync<T>(Func<TResponse, T> reading, CancellationToken cancellationToken = default);

    AmicableResult RunGet(Action<TResponse> reading);

    Task<AmicableResult> RunGetAsync(Action<TResponse> reading, CancellationToken cancellationToken = default);

    AmicableResult RunPost(Action<TResponse> reading);

    Task<AmicableResult> RunPostAsync(Action<TResponse> reading, CancellationToken cancellationToken = default);
}
