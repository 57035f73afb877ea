/*
 * Tests three batching helpers. PageBy splits a sequence into pages. A recirculator runs pushed
 * units through prepare, execute and post. AliveList passes each item to OnAdd and reports batch
 * sizes to OnFull when a batch fills, when its time runs out, and on Dispose. The nested Steps and
 * Batcher classes only record the calls the code under test makes, so each test compares those
 * records with the expected order.
 */
using Evmedex.Collections;

namespace Evmedex.Tests.Core;

public class BatchingTests
{
    /// <summary>
    /// Each step is recorded as "step unit". Log keeps nothing, so only the three steps appear in
    /// Done.
    /// </summary>
    private sealed class Steps : IRecirculatingContext<int>
    {
        public List<string> Done { get; } = [];
        public void Log(string message) { }
        public void Prepare(int unit) => Done.Add($"prepare {unit}");
        public void Execute(int unit) => Done.Add($"execute {unit}");
        public void Post(int unit, long elapsedMilliseconds) => Done.Add($"post {unit}");
    }

    private sealed class Batcher(int maxCount, TimeSpan duration) : AliveList<string>(maxCount, duration)
    {
        public List<string> Items { get; } = [];
        public List<int> Flushes { get; } = [];
        public TaskCompletionSource Flushed { get; } = new();

        /// <summary>
        /// Task.Yield lets each add finish after an await. The lock keeps concurrent completions
        /// from corrupting Items.
        /// </summary>
        protected override async Task OnAdd(string item, bool isFirst)
        {
            await Task.Yield();
            lock (Items) Items.Add(item);
        }

        protected override Task OnFull(int count)
        {
            lock (Flushes) Flushes.Add(count);
            // TrySetResult, unlike SetResult, does not throw when a second flush comes. The timed
            // test awaits this task.
            Flushed.TrySetResult();
            return Task.CompletedTask;
        }
    }

    [Fact]
    public void PageBy_SplitsIntoPagesOfTheGivenSize()
    {
        // Five items in pages of 2 give [1,2], [3,4] and [5]. A page size of 1 is expected to
        // throw ArgumentOutOfRangeException.
        Assert.Equal(new[] { new[] { 1, 2 }, [3, 4], [5] }, Enumerable.Range(1, 5).PageBy(2).Select(p => p.ToArray()));
        Assert.Throws<ArgumentOutOfRangeException>(() => Enumerable.Range(1, 3).PageBy(1).ToList());
    }

    [Fact]
    public void Recirculator_RunsEveryPushedUnitThroughItsSteps_BeforeWaitReturns()
    {
        var steps = new Steps();
        var recirculator = steps.CreateRecirculator();
        recirculator.Push(1);
        recirculator.Push(2);
        Assert.True(recirculator.Wait(10_000));
        // The expected order shows unit 1 finishing all three steps before unit 2 starts.
        Assert.Equal(new[] { "prepare 1", "execute 1", "post 1", "prepare 2", "execute 2", "post 2" }, steps.Done);
    }

    [Fact]
    public void AliveList_FlushesFullBatches_AndTheRestOnDispose()
    {
        var list = new Batcher(2, TimeSpan.FromMinutes(1));
        foreach (var item in new[] { "a", "b", "c" })
            list.Add(item);
        list.Dispose();
        Assert.Equal(new[] { "a", "b", "c" }, list.Items);
        // With maxCount 2 and three items, the batch fills at "b" and flushes 2. Dispose then
        // flushes the remaining 1, which gives [2, 1].
        Assert.Equal(new[] { 2, 1 }, list.Flushes);
    }

    [Fact]
    public async Task AliveList_FlushesAnOpenBatchWhenItsTimeRunsOut()
    {
        using var list = new Batcher(10, TimeSpan.FromMilliseconds(50));
        list.Add("a");
        // A batch of 10 never fills with one item, so the only flush comes from the 50 ms timeout
        // and counts 1. WaitAsync stops the test after 10 seconds if no flush comes.
        await list.Flushed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(new[] { 1 }, list.Flushes);
    }
}
