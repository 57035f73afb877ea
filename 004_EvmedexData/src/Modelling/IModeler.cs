/*
 * Resolves a data type from a description with auto-increment and nullability flags, writes a
 * DatabaseDefinition as script text into a StringBuilder, and reads a DatabaseDefinition from a
 * session using a modelling handler.
 */
using Evmedex.Collections;

namespace Evmedex.Data.Modelling;

public interface IModeler
{
    INamed Provider { get; }

    AmicableResult<ColumnDataType> ResolveDataType(
        string description,
        bool isAutoInc,
        bool isNullable
    );
    void BuildScript(DatabaseDefinition database, System.Text.StringBuilder scriptBuilder);
    DatabaseDefinition GetDatabaseInfo(ISQLSession session, IModellingHandler handler);
}
