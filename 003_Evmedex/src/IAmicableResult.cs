/*
 * Reports an outcome as a status, a success flag, an optional exception and a payload fetched by
 * the try pattern.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evmedex;

public interface IAmicableResult
{
    int Status { get; }
    bool IsSuccess { get; }
    Exception? Exception { get; }
    bool TryGetPayload([NotNullWhen(true)] out object? payload);
}
