/*
 * Checks the keyed collections built by MapBy, NestBy and MappedCollection.Empty. These cover
 * two-part key lookups, groups ordered by key, get-or-add reuse under a case-insensitive comparer,
 * and hit-or-miss callbacks. Duplicate keys must be rejected both when building and on Add.
 */
using Evmedex.Collections;

namespace Evmedex.Tests.Core;

public class MappedCollectionTests
{
    /// <summary>
    /// Group and No form the lookup keys, and Label shows which item a lookup returned.
    /// </summary>
    private sealed record Item(string Group, int No, string Label);

    [Fact]
    public void MapBy_NestBy_And_Empty_LookUpByKeys()
    {
        var items = new[] { new Item("b", 2, "b2"), new Item("a", 1, "a1"), new Item("b", 1, "b1") };
        var map = items.MapBy(i => i.Group, i => i.No, sorted: false);
        Assert.True(map.TryGet("b", 1, out var b1));
        Assert.Equal("b1", b1.Label);
        // Group a only holds No 1, so the pair (a, 2) misses.
        Assert.False(map.TryGet("a", 2, out _));

        var nested = items.NestBy(i => i.Group, i => i.No, sorted: false);
        // Groups come back as a then b although b is first in the input, and within b the items
        // follow No, so b1 comes before b2.
        Assert.Equal(new[] { "a", "b" }, nested.Select(g => g.First().Group));
        Assert.Equal(new[] { "b1", "b2" }, nested["b"].Select(i => i.Label));

        var byLabel = MappedCollection.Empty<Item, string>(i => i.Label, StringComparer.OrdinalIgnoreCase);
        var created = byLabel.GetOrAdd("X9", s => s, (s, k) => new Item("x", 9, k));
        // The second key differs only in case, so OrdinalIgnoreCase makes it hit, its factory is
        // not used and the first item is returned.
        Assert.Same(created, byLabel.GetOrAdd("x9", s => s, (s, k) => new Item("?", 0, k)));
        string? missed = null;
        Assert.True(byLabel.For("X9", _ => { }, k => missed = k));
        // For returns true on a hit; on a miss it returns false and passes the missing key to the
        // second callback, which sets missed to zz.
        Assert.False(byLabel.For("zz", _ => { }, k => missed = k));
        Assert.Equal("zz", missed);
    }

    [Fact]
    public void MapBy_RejectsDuplicateKeys_AndAddRejectsAnExistingKey()
    {
        Assert.Throws<DuplicationException>(() => new[] { 1, 2, 1 }.MapBy(i => i));
        var map = new[] { 1, 3 }.MapBy(i => i);
        // Add throws on an existing key, while TryAdd reports the same case with false; after
        // adding 2 the map enumerates as 1, 2, 3 in key order.
        Assert.Throws<DuplicationException>(() => map.Add(3));
        Assert.False(map.TryAdd(1));
        map.Add(2);
        Assert.Equal(new[] { 1, 2, 3 }, map);
    }
}
