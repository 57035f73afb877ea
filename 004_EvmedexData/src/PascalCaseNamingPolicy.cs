/*
 * Rewrites a name in Pascal case: each word found by the shared splitter gets an upper-case first
 * letter, the rest is copied unchanged and underscores are dropped, so "user_name" becomes
 * "UserName".
 */
using System;
using System.Linq;

namespace Evmedex.Data;

internal sealed class PascalCaseNamingPolicy : NamingPolicy
{
    public override string Rename(string original)
    {
        char[] source = original.ToCharArray();
        var partTokens = Separate(source);
        int destIndex = 0;
        char[] dest = new char[partTokens.Sum(t => t.Length)];
        foreach (var partToken in partTokens)
        {
            dest[destIndex++] = char.ToUpper(source[partToken.Index]);
            if (partToken.Length > 1)
            {
                Array.Copy(source, partToken.Index + 1, dest, destIndex, partToken.Length - 1);
                destIndex += partToken.Length - 1;
            }
        }
        return new string(dest);
    }
}
