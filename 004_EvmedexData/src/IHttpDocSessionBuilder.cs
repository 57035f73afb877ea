/*
 * Builds HTTP document sessions through the shared builder contract and accepts a DocSchema.
 */
using Evmedex.Data.Modelling;

namespace Evmedex.Data;

public interface IHttpDocSessionBuilder : IDocSessionBuilder<
    IHttpDocSession,
    IHttpDocSessionBuilder,
    IHttpDocSessionBuilderProvider
>
{
    void SetSchema(DocSchema schema);
}
