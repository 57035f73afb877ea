/*
 * Checks Pool.GetPool, which keeps one pool per type and runs the reset action on objects given
 * back. The first action given for a type is the one that stays in use.
 */
namespace Evmedex.Tests.Core;

public class PoolTests
{
    private sealed class Buffer { public List<int> Items { get; } = new(); }

    private sealed class Other { public int Value; }

    [Fact]
    public void GetPool_ReusesReturnedObjectsAfterResettingThem()
    {
        var pool = Pool.GetPool<Buffer>(b => b.Items.Clear());

        var first = pool.Get();
        first.Items.Add(1);
        pool.Return(first);

        var again = pool.Get();
        // The returned object comes back reset, and while it is out again the next Get has to
        // supply a different instance.
        Assert.Same(first, again);
        Assert.Empty(again.Items);
        Assert.NotSame(again, pool.Get());
    }

    [Fact]
    public void GetPool_KeepsOnePoolPerTypeWithTheFirstInitializer()
    {
        var pool = Pool.GetPool<Other>(o => o.Value = 1);
        // A second request for Other returns the same pool, and the reset still sets Value to 1,
        // not 2.
        Assert.Same(pool, Pool.GetPool<Other>(o => o.Value = 2));

        var item = pool.Get();
        pool.Return(item);
        Assert.Equal(1, pool.Get().Value);
    }
}
