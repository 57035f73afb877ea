/*
 * Describes one tag column in the usage table set query: its column position in the result rows,
 * the tag name and how the tag's data type is obtained. TagColumnInfo holds a ready DataType.
 * LazyTagColumnInfo holds a type name, size, scale and nullability, and asks the modeler to
 * resolve them each time GetTagType is called. The usage handler calls GetTagType both when
 * reading each row and when it creates the tag definitions.
 */
namespace Evmedex.Data.Modelling
{
    internal sealed class TagColumnInfo : ITagColumnInfo
    {
        public TagColumnInfo(int columnIndex, string tagName, DataType tagType, string tagComment)
        {
            ColumnIndex = columnIndex;
            TagName = tagName;
            TagType = tagType;
            TagComment = tagComment;
        }

        /// <inheritdoc />
        public int ColumnIndex { get; }

        /// <inheritdoc />
        public string TagName { get; }

        /// <inheritdoc />
        public DataType TagType { get; }

        /// <inheritdoc />
        public string TagComment { get; }

        /// <inheritdoc />
        public DataType GetTagType(IModeler modeler)
        {
            // The modeler is not needed because the type was supplied directly.
            return TagType;
        }
    }

    internal sealed class LazyTagColumnInfo : ITagColumnInfo
    {
        public LazyTagColumnInfo(int columnIndex, string tagName, string tagType, int? size, int? scale, bool isNullable, string tagComment)
        {
            ColumnIndex = columnIndex;
            TagName = tagName;
            TagType = tagType;
            Size = size;
            Scale = scale;
            IsNullable = isNullable;
            TagComment = tagComment;
        }

        /// <inheritdoc />
        public int ColumnIndex { get; }

        /// <inheritdoc />
        public string TagName { get; }

        /// <summary>
        /// A type name that is resolved by the modeler rather than a DataType.
        /// </summary>
        public string TagType { get; }

        public int? Size { get; }

        public int? Scale { get; }

        public bool IsNullable { get; }

        /// <inheritdoc />
        public string TagComment { get; }

        /// <inheritdoc />
        public DataType GetTagType(IModeler modeler)
        {
            // The negation of IsNullable is passed, so a nullable tag sends false in that
            // argument; the result is not cached between calls.
            if (modeler.TryResolveDataType(TagType, Size, Scale, !IsNullable, out DataType tagType))
            {
                return tagType;
            }
            // A name the modeler cannot resolve stops reading or set creation with
            // InvalidOperationException.
            throw new System.InvalidOperationException("无法识别的标签类型：" + TagType);
        }
    }
}
