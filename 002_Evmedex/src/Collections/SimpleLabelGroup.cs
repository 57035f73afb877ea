/*
 * Flattens labels into two parallel comma-joined strings, one of ids and one of names, in the
 * source's order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Collections
{
    public sealed class SimpleLabelGroup
    {
        public string Ids { get; set; }

        public string Names { get; set; }

        /// <summary>
        /// The source is enumerated twice, so a lazy source such as SimpleLabel.From is parsed
        /// twice; (1, Red), (2, Blue) gives "1,2" and "Red,Blue", and an empty source gives two
        /// empty strings.
        /// </summary>
        public static SimpleLabelGroup From(IEnumerable<SimpleLabel> source)
            => new SimpleLabelGroup
            {
                Ids = string.Join(",", source.Select(sl => sl.Id)),
                Names = string.Join(",", source.Select(sl => sl.Name)),
            };
    }
}
