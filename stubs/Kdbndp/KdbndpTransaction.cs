// Stand-in for KingbaseES's client Kdbndp (see Kdbndp.csproj): a transaction, handing on to
// NpgsqlTransaction.
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Kdbndp;

public sealed class KdbndpTransaction : DbTransaction
{
    private readonly KdbndpConnection _Connection;
    private readonly NpgsqlTransaction _Transaction;

    internal KdbndpTransaction(KdbndpConnection connection, NpgsqlTransaction transaction)
    {
        _Connection = connection;
        _Transaction = transaction;
    }

    internal NpgsqlTransaction Inner => _Transaction;

    protected override DbConnection DbConnection => _Connection;
    public override IsolationLevel IsolationLevel => _Transaction.IsolationLevel;

    public override void Commit() => _Transaction.Commit();
    public override Task CommitAsync(CancellationToken cancellationToken = default) => _Transaction.CommitAsync(cancellationToken);
    public override void Rollback() => _Transaction.Rollback();
    public override Task RollbackAsync(CancellationToken cancellationToken = default) => _Transaction.RollbackAsync(cancellationToken);

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            _Transaction.Dispose();
        base.Dispose(disposing);
    }
}
