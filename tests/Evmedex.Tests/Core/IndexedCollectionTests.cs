/*
 * Tests lookup collections built from Dept records by id, by name and by both. It also tests
 * Update, which syncs a collection with a source and reports each change to an IOperationHandler.
 * The Syncs theory data runs the same sync check through three kinds of collection.
 */
using Evmedex.Collections;

namespace Evmedex.Tests.Core;

public class IndexedCollectionTests
{
    public sealed record Dept(int Id, string Name) : IIdentified<int>, IIdentified, INamed;

    public sealed class Log : IOperationHandler<Dept>
    {
        public List<string> Entries { get; } = [];
        public void Operate(Operation operation, Dept target) => Entries.Add($"{operation} {target.Id}");
    }

    private static readonly Dept[] Depts = [new(30, "Sales"), new(10, "admin"), new(20, "Bio")];

    [Fact]
    public void IdentifiedFor_NamedFor_And_GeneralizedFor_LookUpByIdAndName()
    {
        // A missing id such as 15 gives null rather than an exception.
        var byId = Depts.IdentifiedFor<Dept, int>(needSorting: true);
        Assert.Equal("admin", byId[10]!.Name);
        Assert.Null(byId[15]);

        var byName = Depts.NamedFor(needSorting: true, ignoreCase: false);
        Assert.All(Depts, d => Assert.Same(d, byName[d.Name]));
        // With ignoreCase false, "sales" does not find "Sales".
        Assert.Null(byName["sales"]);

        // SortOptions.IgnoreCase makes name lookups ignore case, so "bio" finds "Bio". Ids still
        // work through the int indexer.
        var general = Depts.GeneralizedFor<Dept, int>(SortOptions.Id | SortOptions.Name | SortOptions.IgnoreCase);
        Assert.Equal(20, general["bio"].Id);
        Assert.Equal("Sales", general[30].Name);
    }

    /// <summary>
    /// This predicate keeps id 5 from being removed, even when the source lacks it.
    /// </summary>
    private static bool Removable(Dept d) => d.Id != 5;

    public static TheoryData<Func<Dept[], Dept[], Log, IEnumerable<Dept>>> Syncs => new()
    {
        (current, source, log) => { var c = current.IdentifiedFor<Dept, int>(); c.Update(Removable, source, log); return c; },
        (current, source, log) => { var c = new IdentifiedObjectCollection<Dept>(); c.Load(current); c.Update(Removable, source, log); return c; },
        (current, source, log) => { var c = current.NamedFor(false, true); c.Update(Removable, source, log); return c; },
    };

    [Theory]
    [MemberData(nameof(Syncs))]
    public void Update_SyncsWithTheSource_RemovingOnlyUnmatchedItemsThePredicateSelects(Func<Dept[], Dept[], Log, IEnumerable<Dept>> sync)
    {
        var log = new Log();
        // Current holds 1, 2, 3 and 5, and the source holds 1, 3 and 4. 4 is inserted, 1 and 3 are
        // modified, and 2 is removed, while 5 stays because Removable refuses it. The log expects
        // the insert first, then 3 before 1, then the removal.
        var result = sync([new(1, "a"), new(2, "b"), new(3, "c"), new(5, "e")], [new(1, "a"), new(3, "c"), new(4, "d")], log);
        Assert.Equal(new[] { 1, 3, 4, 5 }, result.Select(d => d.Id));
        Assert.Equal(new[] { "Inserted 4", "Modified 3", "Modified 1", "Removed 2" }, log.Entries);
    }
}
