/*
 * Renames identifiers into PascalCase, camelCase or snake_case. Separate splits a name into words
 * at underscores and before each uppercase letter. Each policy then sizes its output from the word
 * lengths and copies every word, changing only the case of its first letter.
 */
namespace Evmedex.Data.Modelling;

public struct TokenPart(int index, int length)
{
    public int Index { get; } = index;

    public int Length { get; } = length;
}

public abstract class NamingPolicy
{
    public abstract string Rename(string original);

    protected IEnumerable<TokenPart> Separate(char[] original)
    {
        int wpos = 0;
        int wlen = 0;
        int pos = 0;

        while (pos < original.Length)
        {
            var ch = original[pos++];
            if (ch == '_')
            {
                // A leading or repeated underscore yields nothing, because no word is open.
                if (wlen > 0)
                {
                    yield return new TokenPart(wpos, wlen);
                    wlen = 0;
                    wpos = pos;
                }
            }
            else if (char.IsUpper(ch))
            {
                if (wlen > 0)
                {
                    yield return new TokenPart(wpos, wlen);
                }
                wlen = 1;
                // pos has already moved past ch, so the word starts one character back.
                wpos = pos - wlen;
            }
            else
            {
                if (wlen == 0)
                {
                    wlen = 1;
                    wpos = pos - wlen;
                }
                else
                {
                    wlen++;
                }
            }
        }
        if (wlen > 0)
        {
            yield return new TokenPart(wpos, wlen);
        }
    }

    /// <summary>
    /// Shared instances; the policies keep no state between calls.
    /// </summary>
    public static readonly NamingPolicy PascalCase = new PascalCaseNamingPolicy();
    public static readonly NamingPolicy CamelCase = new CamelCaseNamingPolicy();
    public static readonly NamingPolicy SnakeCase = new SnakeCaseNamingPolicy();
}

internal sealed class PascalCaseNamingPolicy : NamingPolicy
{
    public override string Rename(string original)
    {
        var chs = original.ToCharArray();
        var tokenParts = Separate(chs);

        var pos = 0;
        // The output length is the sum of the word lengths, which is the input length minus its
        // underscores; an empty name gives an empty string.
        var rns = new char[tokenParts.Sum(t => t.Length)];
        foreach (var part in tokenParts)
        {
            // Only the first letter is changed and the rest is copied as is, so order_item becomes
            // OrderItem while ORDER stays ORDER.
            rns[pos++] = char.ToUpper(chs[part.Index]);
            if (part.Length > 1)
            {
                Array.Copy(chs, part.Index + 1, rns, pos, part.Length - 1);
                pos += part.Length - 1;
            }
        }

        return new string(rns);
    }
}

internal sealed class CamelCaseNamingPolicy : NamingPolicy
{
    public override string Rename(string original)
    {
        var chs = original.ToCharArray();
        var tokenParts = Separate(chs);

        int i = 0;
        var pos = 0;
        var rns = new char[tokenParts.Sum(t => t.Length)];
        foreach (var part in tokenParts)
        {
            // The first word starts lowercase and later ones start uppercase: OrderItem becomes
            // orderItem.
            if (i == 0)
            {
                rns[pos++] = char.ToLower(chs[part.Index]);
                i++;
            }
            else
            {
                rns[pos++] = char.ToUpper(chs[part.Index]);
            }
            if (part.Length > 1)
            {
                Array.Copy(chs, part.Index + 1, rns, pos, part.Length - 1);
                pos += part.Length - 1;
            }
        }

        return new string(rns);
    }
}

internal sealed class SnakeCaseNamingPolicy : NamingPolicy
{
    public override string Rename(string original)
    {
        var chs = original.ToCharArray();
        var tokenParts = Separate(chs);

        int i = 0;
        var pos = 0;
        // One underscore goes between each pair of words. OrderItem has 9 letters in 2 words, so
        // the output has 10 characters and reads order_item, while HTTPServer gives
        // h_t_t_p_server.
        var rns = new char[tokenParts.Sum(t => t.Length) + Math.Max(tokenParts.Count() - 1, 0)];
        foreach (var part in tokenParts)
        {
            if (i == 0)
            {
                rns[pos++] = char.ToLower(chs[part.Index]);
                i++;
            }
            else
            {
                rns[pos++] = '_';
                rns[pos++] = char.ToLower(chs[part.Index]);
            }
            if (part.Length > 1)
            {
                Array.Copy(chs, part.Index + 1, rns, pos, part.Length - 1);
                pos += part.Length - 1;
            }
        }

        return new string(rns);
    }
}
