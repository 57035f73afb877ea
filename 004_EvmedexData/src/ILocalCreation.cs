/*
 * Receives a local SQL session along with a flag marking whether it is new.
 */
namespace Evmedex.Data;

public interface ILocalCreation
{
    void OnSession(ILocalSQLSession session, bool isNew);
}
