/*
 * Maps an Alias plus an IAliasProvider to an Alias, and displays into a StringBuilder.
 */
using System.Text;
using Evmedex.Collections;
using Evmedex.Hierarchizations;

namespace Evmedex.Data;

public interface IAliasBuilder
{
    Alias Build(Alias alias, IAliasProvider aliasProvider);

    void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName);
}
