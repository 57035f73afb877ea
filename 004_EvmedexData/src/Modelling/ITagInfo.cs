/*
 * Internal tag description by index; the tag type is resolved through an IModeler.
 */
namespace Evmedex.Data.Modelling;

internal interface ITagInfo
{
    int Index { get; }
    string Name { get; }
    string Comment { get; }
    DataType GetTagType(IModeler modeler);
}
