/*
 * Tests counting and grouping containers (Accumulator, and Group with one to three keys) that
 * enumerate in key order. Also covered are label parsing into SimpleLabel and SimpleLabelGroup,
 * uint128's byte layout and the WithCancellation task extension.
 */
using Evmedex.Collections;
using Evmedex.Computations;
using Evmedex.Utils;

namespace Evmedex.Tests.Core;

public class CounterTests
{
    [Fact]
    public void Accumulator_And_Group_CountAndCollectInKeyOrder()
    {
        var counter = new Accumulator<string>();
        var group = new Group<int, string>();
        foreach (var word in new[] { "pear", "fig", "apple", "fig", "kiwi", "fig" })
        {
            counter.Increment(word);
            group.Add(word.Length, word);
        }

        // Keys are enumerated in sorted order, and "fig" is counted 3 times. A key never added,
        // such as "plum", reads as 0.
        Assert.Equal(new[] { ("apple", 1), ("fig", 3), ("kiwi", 1), ("pear", 1) }, counter.Select(i => (i.Key, i.Value)));
        Assert.Equal(0, counter["plum"]);
        Assert.Equal(new[] { 3, 4, 5 }, group.Select(g => g.Key));
        // Words are grouped by length. Length 4 keeps insertion order (pear, then kiwi), and a
        // missing length gives an empty group.
        Assert.Equal(new[] { "pear", "kiwi" }, group[4]);
        Assert.Empty(group[9]);
    }

    [Fact]
    public void MultiKeyCounters_OrderByEachKeyInTurn()
    {
        var two = new Accumulator<int, string>();
        var three = new Group<int, int, int, string>();
        foreach (var (a, b, c) in new[] { (2, 1, 5), (1, 9, 0), (2, 0, 7), (1, 9, 0), (2, 0, 3), (1, 9, 1) })
        {
            two.Increment(a, b.ToString());
            three.Add(a, b, c, $"{a}{b}{c}");
        }

        // The pair (1, "9") is counted three times, (2, "0") twice and (2, "1") once. They are
        // ordered by the first key, then the second.
        Assert.Equal(new[] { (1, "9", 3), (2, "0", 2), (2, "1", 1) }, two.Select(i => (i.Key1, i.Key2, i.Value)));
        Assert.Equal(3, two[1, "9"]);
        // (1, 9, 0) was added twice, so it appears once among the keys but holds two items.
        Assert.Equal(new[] { "190", "191", "203", "207", "215" }, three.Select(g => $"{g.Key1}{g.Key2}{g.Key3}"));
        Assert.Equal(new[] { "190", "190" }, three[1, 9, 0]);
    }

    [Fact]
    public void Labels_ParseAndJoinIdsWithNames()
    {
        // Going by the asserts, ';' separates labels and empty entries are skipped. Any of ',',
        // '|' or ':' splits the id from the name.
        var labels = SimpleLabel.From("1,Red;2|Blue;;3:Green").ToList();

        Assert.Equal(new[] { (1, "Red"), (2, "Blue"), (3, "Green") }, labels.Select(l => (l.Id, l.Name)));
        var group = SimpleLabelGroup.From(labels);
        // The group joins ids and names with commas, in label order.
        Assert.Equal(("1,2,3", "Red,Blue,Green"), (group.Ids, group.Names));
        Assert.Equal(new[] { 7L }, SimpleLabel<long>.From("7,x", long.Parse).Select(l => l.Id));
        // A label without a name is expected to throw IndexOutOfRangeException.
        Assert.Throws<IndexOutOfRangeException>(() => SimpleLabel.From("4").ToList());
    }

    [Fact]
    public void Uint128_GuidHasTheSameBytesAsToBytes()
    {
        var value = new uint128 { low64 = 0x0807060504030201, high64 = 0x100F0E0D0C0B0A09 };

        // low64 gives bytes 1 to 8, least significant first, and high64 gives bytes 9 to 16.
        Assert.Equal(Enumerable.Range(1, 16).Select(i => (byte)i), value.ToBytes());
        Assert.Equal(value.ToBytes(), value.ToGuid().ToByteArray());
    }

    [Fact]
    public async Task WithCancellation_PassesResultsAndStopsWaitingWhenCancelled()
    {
        Assert.Equal(5, await Task.FromResult(5).WithCancellation(CancellationToken.None));

        // This task never completes, so only the 50 ms cancellation can end the wait. An already
        // faulted task passes on its own exception, not a cancellation.
        var never = new TaskCompletionSource<int>().Task;
        using var cts = new CancellationTokenSource(50);
        await Assert.ThrowsAsync<OperationCanceledException>(() => never.WithCancellation(cts.Token));
        await Assert.ThrowsAsync<InvalidOperationException>(() => Task.FromException(new InvalidOperationException()).WithCancellation(CancellationToken.None));
    }
}
