/*
 * Describes one regex tag: the capture group number, the tag name and comment, and how its data
 * type is obtained. TagInfo holds a fixed DataType, while LazyTagInfo resolves a type name through
 * the modeler when GetTagType is called. The regex table set handler asks for the type only when
 * it creates its table set.
 */
namespace Evmedex.Data.Modelling
{
    internal interface ITagInfo
    {
        /// <summary>
        /// The capture group number in the regex match that supplies this tag's value.
        /// </summary>
        int Index { get; }
        string Name { get; }
        string Comment { get; }
        DataType GetTagType(IModeler modeler);
    }

    internal sealed class TagInfo : ITagInfo
    {
        public TagInfo(int index, string name, DataType tagType, string comment)
        {
            Index = index;
            Name = name;
            TagType = tagType;
            Comment = comment;
        }

        public int Index { get; }

        public string Name { get; }

        public DataType TagType { get; }

        public string Comment { get; }

        public DataType GetTagType(IModeler modeler)
        {
            // The modeler is not used; the stored type is returned as is.
            return TagType;
        }
    }

    internal sealed class LazyTagInfo : ITagInfo
    {
        public LazyTagInfo(int index, string name, string tagType, int? size, int? scale, bool isNullable, string comment)
        {
            Index = index;
            Name = name;
            TagType = tagType;
            Size = size;
            Scale = scale;
            IsNullable = isNullable;
            Comment = comment;
        }

        public int Index { get; }

        public string Name { get; }

        public string TagType { get; }

        public int? Size { get; }

        public int? Scale { get; }

        public bool IsNullable { get; }

        public string Comment { get; }

        public DataType GetTagType(IModeler modeler)
        {
            // Resolution is retried on every call; the negation of IsNullable is passed as the
            // fourth argument.
            if (modeler.TryResolveDataType(TagType, Size, Scale, !IsNullable, out DataType tagType))
            {
                return tagType;
            }
            throw new System.InvalidOperationException("无法识别的标签类型：" + TagType);
        }
    }
}
