/*
 * Parses a delimited string into identified labels, one label per semicolon-separated entry
 * holding a number and a name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Collections
{
    public sealed class SimpleLabel : IIdentified
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public static IEnumerable<SimpleLabel> From(string str)
        {
            var splitters1 = new[] { ';' };
            var splitters2 = new[] { ',', '|', ':' };
            // For "1,Red;;2|Blue:x", the empty entry is dropped, giving (1, Red) and (2, Blue),
            // and any pieces after the second are ignored; parsing only runs when the result is
            // enumerated.
            var sls = str
                .Split(splitters1, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Split(splitters2))
                .Select(ss => new SimpleLabel { Id = int.Parse(ss[0]), Name = ss[1] });

            return sls;
        }
    }
}
