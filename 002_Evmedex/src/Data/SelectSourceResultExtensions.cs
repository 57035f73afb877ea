/*
 * Shortcuts for column references bound to one source; Columns pairs that source with an array of
 * columns built from the given names, in order.
 */
using System.Linq;
using Evmedex.Data.Modelling;

namespace Evmedex.Data;

public static class SelectSourceResultExtensions
{
    public static SelectColumnArray Columns(this SelectSourceResult source, params string[] names)
    {
        return new(source, names.Select(n => new SelectColumn(source, n)).ToArray());
    }

    public static SelectColumn Column(this SelectSourceResult source, string name)
    {
        return new(source, name);
    }
}
