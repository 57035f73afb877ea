/*
 * Turns a 32-bit integer column, or integer text, into a bool array of its bits; both paths share
 * one conversion helper.
 */
using System.Collections;
using System.Data.Common;

namespace Evmedex.Data;

internal sealed class BooleanArrayAccessor : DataAccessor
{
    /// <summary>
    /// A BitArray over one int has 32 entries, least significant bit first: 5 becomes true, false,
    /// true, followed by 29 false entries.
    /// </summary>
    private static bool[] ConvertToBooleanArray(int value)
    {
        BitArray array = new BitArray(new int[] { value });
        bool[] bools = new bool[array.Count];
        array.CopyTo(bools, 0);
        return bools;
    }

    public override Type Map => typeof(bool[]);

    public override string Symbol => "bool[]";

    public override object? Read(DbDataReader reader, int index)
        => ConvertToBooleanArray(reader.GetInt32(index));

    public override bool TryParseValue(string? strValue, out object? value)
    {
        if(int.TryParse(strValue, out var iv)) {
            value = ConvertToBooleanArray(iv);
            return true;
        }
        value = null;
        return false;
    }
}
