/*
 * Gathers update actions keyed by table and row name and runs them as one unit on a session. The
 * indexer returns the existing action for a pair or creates and stores a new one, so callers can
 * keep adding fields to the same action. Run executes the actions in turn and stops at the first
 * failure without committing. It commits once only when all of them succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data;

public sealed class SQLSessionActionGroup : IEnumerable<SQLSessionAction>
{
    private readonly Dictionary<String, SQLSessionAction> _List;

    public SQLSessionActionGroup()
    {
        // Keys ignore case, so "Users=>1" and "USERS=>1" reach the same action.
        _List = new Dictionary<string, SQLSessionAction>(StringComparer.OrdinalIgnoreCase);
    }

    public SQLSessionAction this[String tableName, String rowName] 
    {
        get
        {
            String key = string.Format("{0}=>{1}", tableName, rowName);
            if (_List.ContainsKey(key))
            {
                return _List[key];
            }
            else
            {
                SQLSessionAction result = new SQLSessionAction(tableName, rowName);
                _List.Add(key, result);
                return result;
            }
        }
    }

    public AmicableResult Run(IDbSQLSession session)
    {
        int changes = 0;
        // An action fetched through the indexer but never given fields fails here and aborts the
        // whole group.
        foreach (SQLSessionAction action in _List.Values)
        {
            AmicableResult ar = action.Run(session);
            if (ar.IsSuccess)
            {
                changes++;
            }
            else
            {
                return ar;
            }
        }

        if (changes > 0)
        {
            session.Commit();
            return AmicableResult.Default;
        }

        // With no actions at all, the group reports no change and does not commit.
        return AmicableResult.Failure("未发生改变");
    }

    public async Task<AmicableResult> RunAsync(IDbSQLSession session, CancellationToken token)
    {
        int changes = 0;
        foreach (SQLSessionAction action in _List.Values)
        {
            AmicableResult ar = await action.RunAsync(session, token);
            if (ar.IsSuccess)
            {
                changes++;
            }
            else
            {
                return ar;
            }
        }

        if (changes > 0)
        {
            session.Commit();
            return AmicableResult.Default;
        }

        return AmicableResult.Failure("未发生改变");
    }
    
    /// <summary>
    /// Counts only actions that have fields, while enumeration yields every stored action, empty
    /// ones included.
    /// </summary>
    public int Count => _List.Values.Count(a => !a.IsEmpty);
    public IEnumerator<SQLSessionAction> GetEnumerator()
    {
        return _List.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _List.Values.GetEnumerator();
    }
}
