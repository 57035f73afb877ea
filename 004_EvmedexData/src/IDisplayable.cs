/*
 * Displays into a StringBuilder given a tab depth and an IntegerSet of sources.
 */
using System.Text;
using Evmedex.Collections;
using Evmedex.Hierarchizations;

namespace Evmedex.Data;

public interface IDisplayable
{
    void Display(StringBuilder builder, int tabs, IntegerSet sources);
}
