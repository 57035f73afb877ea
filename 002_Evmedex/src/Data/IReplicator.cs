/*
 * Buffers rows through WriteRow, then Commit returns an int; disposable.
 */
namespace Evmedex.Data;

public interface IReplicator : IDisposable
{
    bool IsEmpty { get; }

    void WriteRow(params object[] values);

    int Commit();
}
