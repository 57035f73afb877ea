/*
 * Internal tag column description; the tag type is resolved through an IModeler.
 */
namespace Evmedex.Data.Modelling;

internal interface ITagColumnInfo
{
    int ColumnIndex { get; }
    string TagName { get; }
    string TagComment { get; }
    DataType GetTagType(IModeler modeler);
}
