/*
 * Row callbacks: OnStart, OnRow with an IRow, and OnEnd with a row count.
 */
namespace Evmedex.Data;

public interface IRowReader
{
    void OnStart();
    void OnRow(IRow row);
    void OnEnd(int rows);
}
