/*
 * Checks the set types. IntegerSet supports the union, intersection and difference operators, and
 * sets built from sequences keep each value once in sorted order. Set<T> can take chunks from its
 * front, and StringMap looks keys up ignoring case, with a null value removing the key.
 */
using Evmedex.Collections;

namespace Evmedex.Tests.Core;

public class SetTests
{
    [Fact]
    public void IntegerSet_UnionIntersectionAndDifference()
    {
        // ToSet drops the second 1 and sorts, so ToString gives 1,3,5.
        var a = new[] { 5, 1, 3, 1 }.ToSet(i => i);
        var b = new IntegerSet(new[] { 3, 4, 5 });
        Assert.Equal("1,3,5", a.ToString());
        Assert.Equal("1,3,4,5", (a | b).ToString());
        Assert.Equal("3,5", (a & b).ToString());
        Assert.Equal("1", (a - b).ToString());
        a.Remove(1);
        Assert.False(a.Contains(1));
        // {4} ranks below {1,2} although 4 is greater than 1, so this comparison does not go by
        // the first element.
        Assert.True(new IntegerSet(new[] { 4 }).CompareTo(new IntegerSet(new[] { 1, 2 })) < 0);
    }

    [Fact]
    public void SetsBuiltFromSequences_HoldEachValueOnce()
    {
        Assert.Equal(new[] { 1L, 2L }, new LongSet(new[] { 2L, 1L, 2L }));
        var day = new DateTime(2024, 1, 1);
        Assert.Equal(new[] { day }, new DateTimeSet(new[] { day, day }));
        // StringSet ignores case by default: of B, a and A it keeps the first spelling a along
        // with B, and yields a before B.
        Assert.Equal(new[] { "a", "B" }, new StringSet(new[] { "B", "a", "A" }));
        // With ignoreCase false, the three strings are all distinct.
        Assert.Equal(3, new StringSet(new[] { "B", "a", "A" }, ignoreCase: false).Count);
        // The + operator unions and sorts, so {a, b} + {a, c} gives a, b, c.
        Assert.Equal(new[] { "a", "b", "c" }, new Set<string>(new[] { "b", "a", "b" }) + new Set<string>(new[] { "c", "a" }));
    }

    [Fact]
    public void Set_TakesChunksFromTheFront_AndStringMapMapsIgnoringCase()
    {
        var set = new Set<int>(new[] { 3, 1, 2 });
        // Take(2) removes the two smallest values, 1 and 2, from the set and leaves only 3.
        Assert.True(set.Take(2, out var chunk));
        Assert.Equal(new[] { 1, 2 }, chunk);
        Assert.Equal(new[] { 3 }, set);
        Assert.Equal(new[] { 3 }, set - new Set<int>(new[] { 1, 2 }));

        var map = new StringMap<string>();
        map["K"] = "v";
        Assert.Equal("v", map["k"]);
        // Assigning null removes the key instead of storing null.
        map["k"] = null!;
        Assert.False(map.ContainsKey("K"));
        // Get builds x! for the missing key and stores it, which is why TryGet under X then finds
        // it.
        Assert.Equal("x!", map.Get("x", k => k + "!"));
        Assert.True(map.TryGet("X", out var x) && x == "x!");
    }
}
