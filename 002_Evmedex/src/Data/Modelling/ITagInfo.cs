/*
 * Tag descriptions by regex group index or by column index. Tag types come from GetTagType with a
 * modeler, and the ruler adds tag columns fluently.
 */
namespace Evmedex.Data.Modelling;

internal interface ITagInfo
{
    int Index { get; }
    string Name { get; }
    string Comment { get; }

    DataType GetTagType(IModeler modeler);
}

internal interface ITagColumnInfo
{
    int ColumnIndex { get; } // table 或 viewcolumn

    string TagName { get; }
    string TagComment { get; }

    DataType GetTagType(IModeler modeler);
}

public interface IUsageTableSetRuler
{
    IUsageTableSetRuler AddTagColumn(int columnIndex, string tagName, DataType tagType, string tagComment);
}
