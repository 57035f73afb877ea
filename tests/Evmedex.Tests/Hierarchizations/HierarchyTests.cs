/*
 * Builds trees from flat rows with Hierarchize, keyed either by integer id or by code, and checks
 * Flatten, Transform, Display, Relativize and EnhancedRelativize. Every test starts from the same
 * four rows, Root with children child and Other and leaf under child, and some add a row with an
 * unknown parent or a row that is its own parent.
 */
using System.Text;
using Evmedex.Hierarchizations;

namespace Evmedex.Tests.Hierarchizations;

public class HierarchyTests
{
    private sealed record Row(int Id, int? ParentId, string Code, string? ParentCode);

    private static readonly Row[] Rows =
    [
        new(1, null, "Root", null),
        new(2, 1, "child", "Root"),
        new(3, 2, "leaf", "child"),
        new(4, 1, "Other", "Root"),
    ];

    [Fact]
    public void Hierarchize_BuildsTrees_ThatFlattenTransformAndDisplay()
    {
        var roots = Rows.Hierarchize(r => r.Id, r => r.ParentId, r => r.Code).ToArray();
        var root = Assert.Single(roots);
        Assert.Equal(new[] { "child", "Other" }, root.Children.Select(c => c.Body));
        // Flatten walks depth first in row order, and the root's parent text comes out empty.
        Assert.Equal(new[] { "Root<", "child<Root", "leaf<child", "Other<Root" }, roots.Flatten((string n, string p) => $"{n}<{p}"));

        var lengths = roots.Transform(n => n.Body.Length).ToArray();
        // The body of leaf becomes its length, "leaf".Length being 4.
        Assert.Equal(4, lengths[0].Children[0].Children[0].Body);
        // Transformed nodes keep their parent links to the new nodes, not to the old ones.
        Assert.Same(lengths[0], lengths[0].Children[0].Parent);

        var expected = "\n┗Root\n\t┣child\n\t┃\t┗leaf\n\t┗Other".Replace("\n", Environment.NewLine);
        Assert.Equal(expected, roots.Display(n => n.Body));
    }

    [Fact]
    public void Hierarchize_ByCode_LinksCodesOfMixedCase()
    {
        // Codes match exactly here, so with ignoreCase false every child still finds its parent.
        var roots = Rows.Hierarchize(r => r.Code, r => r.ParentCode!, r => r.Code, null!, ignoreCase: false).ToArray();
        Assert.Single(roots);
        Assert.Equal(new[] { "Root", "child", "leaf", "Other" }, roots.Flatten((string n, string p) => n));
    }

    [Fact]
    public void Hierarchize_DropsAnUnknownParentId_ButKeepsAnUnknownParentCodeAsARoot()
    {
        Row[] rows = [.. Rows, new(5, 9, "stray", "nowhere")];
        // Row 5 names parent id 9, which no row has, so it is dropped and 4 nodes remain, not 5.
        Assert.Equal(4, rows.Hierarchize(r => r.Id, r => r.ParentId, r => r.Code).Flatten((string n, string p) => n).Count());
        // Keyed by code, the row with the unknown parent code "nowhere" is kept as a second root.
        Assert.Equal(new[] { "Root", "stray" }, rows.Hierarchize(r => r.Code, r => r.ParentCode!, r => r.Code, null!, ignoreCase: true).Select(n => n.Body));
    }

    [Fact]
    public void ACycleOfParentIds_IsCutByRelativize_AndRefusedByHierarchize()
    {
        // Row 5 is its own parent, a cycle of length one.
        Row[] rows = [.. Rows, new(5, 5, "self", "self")];
        var paths = rows.Relativize(r => r.Id, r => r.ParentId, r => new StringBuilder(r.Code), (p, c) => c.Insert(0, p + "/"));
        // Relativize cuts the cycle, so "self" gets no parent prefix.
        Assert.Equal("self", paths.Last().Body!.ToString());
        Assert.Throws<InvalidOperationException>(() => rows.Hierarchize(r => r.Id, r => r.ParentId, r => r.Code));
    }

    [Fact]
    public void Relativize_AppliesEachParentBeforeItsChildren()
    {
        var paths = Rows.Relativize(r => r.Id, r => r.ParentId, r => new StringBuilder(r.Code), (p, c) => c.Insert(0, p + "/"))
            .Select(n => n.Body!.ToString());
        // A parent's finished path is prepended before its children are handled, so leaf becomes
        // "Root/child/leaf".
        Assert.Equal(new[] { "Root", "Root/child", "Root/child/leaf", "Root/Other" }, paths);
    }

    [Fact]
    public void EnhancedRelativize_NumbersNestedSets()
    {
        var nodes = Rows.EnhancedRelativize(r => r.Id, r => r.ParentId, r => r.Code).ToDictionary(n => n.Body!);
        // The four nodes take numbers 1 to 8 in depth-first order: Root 1, child 2, leaf 3 and 4,
        // child closes at 5, Other 6 and 7, Root closes at 8. Children counts all descendants, (8
        // - 1 - 1) / 2 = 3.
        Assert.Equal((1, 8, 3, 0), (nodes["Root"].LValue, nodes["Root"].RValue, nodes["Root"].Children, nodes["Root"].Level));
        Assert.Equal((3, 4, 2), (nodes["leaf"].LValue, nodes["leaf"].RValue, nodes["leaf"].Level));
        // Leaf's 3..4 lies inside Root's 1..8 but not inside Other's 6..7.
        Assert.True(nodes["Root"].IsAncestorOf(nodes["leaf"]));
        Assert.False(nodes["Other"].IsAncestorOf(nodes["leaf"]));
        // A leaf's right value is its left value plus one, as with 3 and 4.
        Assert.True(nodes["leaf"].IsLeaf());
    }
}
