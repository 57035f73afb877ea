/*
 * Adds tag columns by index, with a name, DataType and comment, chainably.
 */
namespace Evmedex.Data.Modelling;

public interface IUsageTableSetRuler
{
    IUsageTableSetRuler AddTagColumn(
        int columnIndex,
        string tagName,
        DataType tagType,
        string tagComment
    );
}
