/*
 * Row callbacks: Ready gets the reader, OnRow per row, OnEnd the count.
 */
using System.Data;

namespace Evmedex.Data;

public interface IDataRowHandler
{
    void Ready(IDataReader reader);
    void OnRow();
    void OnEnd(int rows);
}
