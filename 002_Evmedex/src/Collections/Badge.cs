/*
 * Identified badge records with a caption and optional integer tags and string labels; the
 * hierarchical kind adds a nullable integer Parent.
 */
namespace Evmedex.Collections
{
    public class Badge : IIdentified
    {
        public int Id { get; set; }

        public string Caption { get; set; } = default!;

        public int[]? Tags { get; set; }

        public string[]? Labels { get; set; }
    }

    public class HierarchicalBadge : Badge
    {
        public int? Parent { get; set; }
    }
}
