using Evmedex.Collections;

namespace Evmedex.Tests.Core;

public class CollectionTests
{
    [Fact]
    public void MapTo_GroupsSourcesOntoKeyedTargets()
    {
        var words = new[] { "apple", "avocado", "banana", "blueberry", "cherry" };
        var counts = words.MapTo(w => w[0], (KeyValuePair<char, int> t) => t.Key,
            (w, t) => new KeyValuePair<char, int>(w[0], t.Value + 1));
        Assert.Equal(new[] { ('a', 2), ('b', 2), ('c', 1) }, counts.ToSequence().Select(t => (t.Key, t.Value)));
    }
}
