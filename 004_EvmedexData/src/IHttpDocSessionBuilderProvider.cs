/*
 * Names an HTTP document session provider and exposes an IConnectionStringBuilder for its
 * connection strings.
 */
using Evmedex.Collections;

namespace Evmedex.Data;

public interface IHttpDocSessionBuilderProvider : IDocSessionBuilderProvider<
    IHttpDocSession,
    IHttpDocSessionBuilder,
    IHttpDocSessionBuilderProvider
>, INamed
{
    IConnectionStringBuilder ConnectionStringBuilder { get; }
}
