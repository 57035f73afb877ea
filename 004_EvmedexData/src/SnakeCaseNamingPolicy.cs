/*
 * Rewrites a name in snake case: words from the shared splitter get a lower-case first letter and
 * are joined by underscores, so "UserName" becomes "user_name".
 */
using System;
using System.Linq;

namespace Evmedex.Data;

internal sealed class SnakeCaseNamingPolicy : NamingPolicy
{
    public override string Rename(string original)
    {
        char[] source = original.ToCharArray();
        var partTokens = Separate(source);
        int wordIndex = 0, destIndex = 0;
        // Room is the word letters plus one underscore between each pair of words; with no words
        // the count is -1, so Math.Max keeps it at zero.
        char[] dest = new char[Math.Max(0, partTokens.Sum(t => t.Length) + partTokens.Count() - 1)];
        foreach (var partToken in partTokens)
        {
            if (wordIndex == 0)
            {
                dest[destIndex++] = char.ToLower(source[partToken.Index]);
                wordIndex++;
            }
            else
            {
                dest[destIndex++] = '_';
                dest[destIndex++] = char.ToLower(source[partToken.Index]);
            }
            if (partToken.Length > 1)
            {
                Array.Copy(source, partToken.Index + 1, dest, destIndex, partToken.Length - 1);
                destIndex += partToken.Length - 1;
            }
        }
        return new string(dest);
    }
}
