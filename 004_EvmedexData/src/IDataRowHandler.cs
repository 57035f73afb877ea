/*
 * Handles reader rows through Ready with an IDataReader, OnRow, and OnEnd with a count.
 */
using System.Data;

namespace Evmedex.Data;

public interface IDataRowHandler
{
    void Ready(IDataReader reader);
    void OnRow();
    void OnEnd(int rows);
}
