/*
 * Adds tags keyed by group index, with a name, DataType and comment, chainably.
 */
namespace Evmedex.Data.Modelling;

public interface IRegexTableSetRuler
{
    IRegexTableSetRuler AddTag(
        int groupIndex,
        string tagName,
        DataType tagType,
        string tagComment
    );
}
