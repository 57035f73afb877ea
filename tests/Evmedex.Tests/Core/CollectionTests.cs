/*
 * Tests keyed helpers in Evmedex.Collections. MapTo folds sources onto targets found by key.
 * Collection.Create gives find-or-create collections with one or two keys. Also covered are
 * MGroupBy, multi-key OrderBy and Comparer's null-first rule. Several tests check two orders:
 * enumerating a result goes by key, while ToSequence keeps first-insertion order.
 */
using Evmedex.Collections;

namespace Evmedex.Tests.Core;

public class CollectionTests
{
    private sealed class Box(int id)
    {
        public int Id { get; } = id;
    }

    private sealed record Cell(int Row, string Column);

    [Fact]
    public void MapTo_GroupsSourcesOntoKeyedTargets()
    {
        var words = new[] { "apple", "avocado", "banana", "blueberry", "cherry" };
        // The combine step gets the target found by the word's first letter. On first sight that
        // target has Value 0, so counts start at 1. For example, "apple" gives ('a', 1) and
        // "avocado" then gives ('a', 2).
        var counts = words.MapTo(w => w[0], (KeyValuePair<char, int> t) => t.Key,
            (w, t) => new KeyValuePair<char, int>(w[0], t.Value + 1));
        Assert.Equal(new[] { ('a', 2), ('b', 2), ('c', 1) }, counts.ToSequence().Select(t => (t.Key, t.Value)));
    }

    [Fact]
    public void MapTo_EnumeratesByKey_ToSequenceByFirstInsertion_AndSkipsNullTargets()
    {
        var words = new[] { "pear", "apple", "plum", "fig", "kiwi" };
        // Returning t when it exists keeps the first word for each letter, so "pear" wins over
        // "plum". For "fig" the combine returns null, and the result has no 'f' entry.
        var firsts = words.MapTo(w => w[0], (string t) => t[0], (w, t) => t ?? (w == "fig" ? null! : w));
        Assert.Equal(new[] { "apple", "kiwi", "pear" }, firsts);
        // Enumeration sorts by key (a, k, p), while ToSequence keeps the order of first insertion
        // (p, a, k).
        Assert.Equal(new[] { "pear", "apple", "kiwi" }, firsts.ToSequence());
    }

    [Fact]
    public void Create_FindsOrCreatesByKey_InKeyOrder()
    {
        // Add(key) returns the item already held for that key, or creates one with the factory.
        var boxes = Collection.Create<Box, int>(b => b.Id, id => new Box(id));
        var five = boxes.Add(5);
        boxes.Add(1);
        Assert.Same(five, boxes.Add(5));
        // TryGet for the missing key 3 returns true, and 3 later appears among the ids, so TryGet
        // creates missing items. The indexer, checked at the end, gives null instead.
        Assert.True(boxes.TryGet(3, out var three));
        Assert.Equal(new[] { 1, 3, 5 }, boxes.Select(b => b.Id));
        Assert.True(boxes.TryRemove(3, out var removed));
        Assert.Same(three, removed);
        Assert.Null(boxes[3]);
    }

    [Fact]
    public void Create_UsesEachComparerForItsOwnKey()
    {
        // The comparer applies only to the string key. "a" and "A" match under row 1, but row 2
        // gets a new item, which makes a count of 2.
        var cells = Collection.Create<Cell, int, string>(c => c.Row, c => c.Column, (r, c) => new Cell(r, c), StringComparer.OrdinalIgnoreCase);
        var a1 = cells.Add(1, "a");
        Assert.Same(a1, cells.Add(1, "A"));
        Assert.NotSame(a1, cells.Add(2, "a"));
        Assert.Equal(2, cells.Count);
    }

    [Fact]
    public void MGroupBy_GroupsByTwoKeys_InFirstSeenAndInKeyOrder()
    {
        var sales = new[] { ("north", 2023, 5), ("south", 2023, 1), ("north", 2023, 7), ("north", 2024, 2) };
        // comparing2 reverses the years, so enumeration puts north 2024 before north 2023.
        // ToSequence keeps first-seen order, and the north 2023 group holds 5 and 7, which sum to
        // 12.
        var groups = sales.MGroupBy(s => s.Item1, s => s.Item2, comparing2: (a, b) => b.CompareTo(a));
        Assert.Equal(new[] { ("north", 2023, 12), ("south", 2023, 1), ("north", 2024, 2) },
            groups.ToSequence().Select(g => (g.Key1, g.Key2, g.Sum(s => s.Item3))));
        Assert.Equal(new[] { ("north", 2024), ("north", 2023), ("south", 2023) }, groups.Select(g => (g.Key1, g.Key2)));
    }

    [Fact]
    public void OrderBy_SortsByKeysInPriorityOrder_WithPerKeyComparers()
    {
        var people = new[] { ("bo", 30), ("al", 25), ("Al", 30), ("cy", 25) };
        // comparing1 sorts ages in descending order, and ordinal names break ties. Uppercase "Al"
        // sorts before "bo", which gives 30s (Al, bo) then 25s (al, cy).
        var sorted = people.OrderBy(p => p.Item2, p => p.Item1, comparing1: (a, b) => b.CompareTo(a), comparer2: StringComparer.Ordinal);
        Assert.Equal(new[] { ("Al", 30), ("bo", 30), ("al", 25), ("cy", 25) }, sorted);
    }

    [Fact]
    public void Comparer_PutsNullKeysFirst_EvenForADescendingFunction()
    {
        var descending = Comparer.Create<string?>((a, b) => string.CompareOrdinal(b, a));
        // Null comes first even under a descending function, and the other values follow it
        // descending (b, a). The default comparer also ranks null below "a".
        Assert.Equal(new[] { null, "b", "a" }, new[] { "a", null, "b" }.Order(descending));
        Assert.True(Comparer.Create<string>().Compare(null, "a") < 0);
    }
}
