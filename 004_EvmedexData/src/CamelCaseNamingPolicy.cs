/*
 * Rewrites a name in camel case: the shared splitter breaks it into words at underscores and
 * capitals, the first word's initial letter is lowered, each later word's initial letter is raised
 * and the rest is copied unchanged, so "user_name" becomes "userName".
 */
using System;
using System.Linq;

namespace Evmedex.Data;

internal sealed class CamelCaseNamingPolicy : NamingPolicy
{
    public override string Rename(string original)
    {
        char[] source = original.ToCharArray();
        var partTokens = Separate(source);
        int destIndex = 0, wordPos = 0;
        char[] dest = new char[partTokens.Sum(t => t.Length)];
        foreach (var partToken in partTokens)
        {
            if (wordPos == 0)
            {
                dest[destIndex++] = char.ToLower(source[partToken.Index]);
                wordPos++;
            }
            else
            {
                dest[destIndex++] = char.ToUpper(source[partToken.Index]);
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
