/*
 * Names a local SQL provider and returns a local session builder for a given path.
 */
using Evmedex.Collections;

namespace Evmedex.Data;

public interface ILocalSQLSessionBuilderProvider : ISQLSessionBuilderProvider<
    ILocalSQLSession,
    ILocalSQLSessionBuilder,
    ILocalSQLSessionBuilderProvider
>, INamed
{
    ILocalSQLSessionBuilder GetBuilder(string path);
}
