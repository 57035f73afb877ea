/*
 * Accepts rows as params object arrays, reports IsEmpty, and commits, returning an int.
 */
using System;

namespace Evmedex.Data;

public interface IReplicator : IDisposable
{
    bool IsEmpty { get; }
    void WriteRow(params object[] values);
    int Commit();
}
