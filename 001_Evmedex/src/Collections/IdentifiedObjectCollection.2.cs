/*
 * Keeps items in one list ordered by ascending Id, so that a binary search can find, insert,
 * replace or remove them by Id. Every keyed lookup and change goes through Find, which also gives
 * the insertion point when an Id is absent. Update merges an Id-ordered source into the list and
 * reports inserts, modifications and removals to an optional handler.
 */
using System.Collections;
using System.Collections.Concurrent;

namespace Evmedex.Collections;

public sealed class IdentifiedObjectCollection<T> : IReadOnlyCollection<T> where T : IIdentified
{
    /// <summary>
    /// Find relies on this list staying sorted by ascending Id, with no duplicate Ids.
    /// </summary>
    private readonly List<T> _List;

    public IdentifiedObjectCollection()
    {
        _List = new List<T>();
    }

    /// <summary>
    /// The source is copied in its given order, so it must already be sorted by Id.
    /// </summary>
    internal IdentifiedObjectCollection(IEnumerable<T> source)
    {
        if (source != null)
        {
            _List = source.ToList();
        }
        else
        {
            _List = new List<T>();
        }
    }

    /// <summary>
    /// Binary search; when the Id is absent, index is where it would be inserted. For Ids [2,5,9]
    /// and id 7, m=1 (5&lt;7) gives left=2, then m=2 (9&gt;7) gives right=1, so index=2.
    /// </summary>
    private bool Find(int id, out int index)
    {
        int left = 0, right = _List.Count - 1;
        while (left <= right)
        {
            int m = (left + right) / 2;
            int r = _List[m].Id.CompareTo(id);
            if (r == 0)
            {
                index = m;
                return true;
            }
            if (r < 0)
            {
                left = m + 1;
            }
            else
            {
                right = m - 1;
            }
        }
        index = left;
        return false;
    }

    public T this[int id]
    {
        get
        {
            if (Find(id, out int index))
            {
                return _List[index];
            }
            // A missing Id returns default rather than throwing.
            return default!;
        }
    }

    /// <summary>
    /// The first and last Id are checked first so that appends and prepends skip the search.
    /// </summary>
    public void AddOrUpdate(T item)
    {
        if (_List.Count == 0)
        {
            _List.Add(item);
        }
        else if (item.Id < _List[0].Id)
        {
            _List.Insert(0, item);
        }
        else if (item.Id > _List[Count - 1].Id)
        {
            _List.Add(item);
        }
        else
        {
            if (Find(item.Id, out int index))
            {
                _List[index] = item;
            }
            else
            {
                _List.Insert(index, item);
            }
        }
    }

    public bool TryUpdate(T item)
    {
        if (Find(item.Id, out int index))
        {
            _List[index] = item;
            return true;
        }
        return false;
    }

    public T GetOrAdd(int id, Func<int, T> creator)
    {
        if (Find(id, out int index))
        {
            return _List[index];
        }
        else
        {
            // The created item must carry the given id, or the Id order breaks.
            T newItem = creator(id);
            _List.Insert(index, newItem);
            return newItem;
        }
    }

    public T GetAt(int index)
    {
        return _List[index];
    }

    public void Clear()
    {
        _List.Clear();
    }

    public bool Contains(int id)
    {
        return Find(id, out _);
    }

    public bool Contains(T item)
    {
        return Find(item.Id, out _);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        Array.Copy(_List.ToArray(), 0, array, arrayIndex, Count);
    }

    /// <summary>
    /// Only an empty list can be loaded, and the source order is trusted as sorted.
    /// </summary>
    public void Load(IEnumerable<T> source)
    {
        if (_List.Count == 0)
        {
            _List.AddRange(source);
        }
        else
        {
            throw new Exception("当前列表为非空，不能加载新的成员");
        }
    }

    /// <summary>
    /// Merges an Id-sorted source. Items matching the predicate whose Id is not in the source are
    /// removed. With the list [1,3,5], the source [3,4] and a predicate that is always true, the
    /// result is [3,4]: 4 is inserted, 3 is modified, and 5 and 1 are removed.
    /// </summary>
    public void Update(Func<T, bool> predicator, IEnumerable<T> source, IOperationHandler<T>? handler)
    {
        int index = _List.Count;
        if (index == 0)
        {
            Load(source);
            if (handler != null)
            {
                foreach (var op in source)
                {
                    handler.Operate(Operation.Inserted, op);
                }
            }
        }
        else
        {
            // Going in reverse keeps the indexes below the current one stable while insertions and
            // removals happen above it.
            foreach (var op in source.Reverse())
            {
                if (Find(op.Id, out int i))
                {
                    _List[i] = op;
                    handler?.Operate(Operation.Modified, op);
                }
                else
                {
                    _List.Insert(i, op);
                    handler?.Operate(Operation.Inserted, op);
                    // The insert moved the items above it up by one.
                    index++;
                }
                // This clears the gap between this item and the item handled just before it, which
                // has a higher Id.
                while (index > i + 1)
                {
                    index--;
                    if (predicator(_List[index]))
                    {
                        handler?.Operate(Operation.Removed, _List[index]);
                        _List.RemoveAt(index);
                    }
                }
                index = i;
            }

            // The items below the lowest source Id are not in the source.
            while (index > 0)
            {
                index--;
                if (predicator(_List[index]))
                {
                    handler?.Operate(Operation.Removed, _List[index]);
                    _List.RemoveAt(index);
                }
            }
        }
    }

    public int Count => _List.Count;

    public bool IsReadOnly => false;

    public bool Remove(int id)
    {
        if (Find(id, out int index))
        {
            _List.RemoveAt(index);
            return true;
        }
        return false;
    }

    public bool Remove(T item)
    {
        return Remove(item.Id);
    }

    public void RemoveAt(int index)
    {
        _List.RemoveAt(index);
    }

    public IEnumerator<T> GetEnumerator()
    {
        return _List.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _List.GetEnumerator();
    }
}
