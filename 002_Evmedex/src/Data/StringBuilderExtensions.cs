/*
 * With tabs above zero NewLine always breaks the line and indents; at level zero it breaks only a
 * non-empty builder, so output never starts blank.
 */
using System.Linq;
using System.Text;

namespace Evmedex.Data;

internal static class StringBuilderExtensions
{
    internal static StringBuilder NewLine(this StringBuilder builder, int tabs)
    {
        if (tabs > 0)
        {
            builder.AppendLine();
            builder.Append(new string('\t', tabs));
        }
        else if (builder.Length > 0)
            builder.AppendLine();
        return builder;
    }
}
