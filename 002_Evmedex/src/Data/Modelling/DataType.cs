/*
 * Describes a data type by name, size, scale, nullability and an accessor that parses text, and
 * models column defaults as a small class family. DefaultValue.Default is one shared no-default
 * instance. The sequence, cast and function kinds render their default as SQL text through
 * BuildConstraint, while the none and literal kinds leave it null. A cast default wraps a literal
 * default and a target type, and reads only the literal's Value and the type's Name.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Evmedex.Data.Modelling
{
    /// <summary>
    /// 数据类型
    /// </summary>
    public abstract class DataType
    {
        /// <summary>
        /// 数据类型名称
        /// </summary>
        public abstract string Name {get; }
        /// <summary>
        /// 数据类型的状态和数据表示
        /// </summary>
        public abstract DataAccessor Accessor{get; }
        /// <summary>
        /// 数据类型的大小约束
        /// </summary>
        public abstract int? Size{get; }
        /// <summary>
        /// 数据类型的精度约束
        /// </summary>
        public abstract int? Scale{get;}
        /// <summary>
        /// 指示是否可为空（都可为空，除非关键约束）
        /// </summary>
        public abstract bool IsNullable{get;}

        /// <summary>
        /// 尝试解析文本内容并按数据类型转换为类型化的对象
        /// </summary>
        public virtual bool TryParseValue(string value, out object result)
        {
            // Parsing is delegated entirely to the accessor, so a subclass changes parsing by
            // supplying a different Accessor or by overriding this method.
            return this.Accessor.TryParseValue(value, out result);
        }

        /// <summary>
        /// 将数据值按本数据类型转换为一个文本表示
        /// </summary>
        public virtual string ToString(object value)
        {
            // Uses the object's own ToString, so a null value throws NullReferenceException.
            return value.ToString();
        }
    }

    public abstract class DefaultValue
    {
        /// <summary>
        /// Shared instance used wherever no default exists, such as ColumnDataType.Default.
        /// </summary>
        public static readonly DefaultValue Default = new NoneDefaultValue();
        public abstract DefaultValueKind Kind {get; }
        public abstract object Value {get; }

        /// <summary>
        /// Null means the kind has no SQL default expression; NoneDefaultValue and
        /// LiteralDefaultValue keep this.
        /// </summary>
        public virtual string BuildConstraint() => null;
    }
    sealed class NoneDefaultValue : DefaultValue
    {
        public override DefaultValueKind Kind => DefaultValueKind.None;
        public override object Value => null;
    }
    public class SequenceDefaultValue : DefaultValue
    {
        public SequenceDefaultValue(string seqName)
        {
            this.SequenceName = seqName;
        }

        public override DefaultValueKind Kind => DefaultValueKind.Sequence;
        public override object Value => null;

        public string SequenceName{ get; }

        /// <summary>
        /// For a sequence named orders_seq this yields nextval('orders_seq'); the name is inserted
        /// exactly as given.
        /// </summary>
        public override string BuildConstraint() => "nextval('"+SequenceName+"')";
    }
    public class CastExpressionDefaultValue : DefaultValue
    {
        public CastExpressionDefaultValue(LiteralDefaultValue source, DataType castType)
        {
            this.Source = source;
            this.CastType = castType;
        }

        public override DefaultValueKind Kind => DefaultValueKind.Expresion;
        /// <summary>
        /// Resolves to the no-default instance's Value, which is null.
        /// </summary>
        public override object Value => DefaultValue.Default.Value;

        public LiteralDefaultValue Source{ get; }

        public DataType CastType {get;}
        /// <summary>
        /// The cast wraps the value of Source.
        /// </summary>
        public override string BuildConstraint() => $"CAST({Source.Value} AS {CastType.Name})";
    }
    public class FunctionDefaultValue : DefaultValue
    {
        public FunctionDefaultValue(string functionName)
        {
            this.FunctionName = functionName;
        }

        public override DefaultValueKind Kind => DefaultValueKind.Function;
        public override object Value => null;

        public string FunctionName { get; }
        /// <summary>
        /// A function named now yields now(); no arguments are ever emitted.
        /// </summary>
        public override string BuildConstraint() => FunctionName + "()";
    }
    public class LiteralDefaultValue : DefaultValue
    {
        public LiteralDefaultValue(object value)
        {
            this.Value = value;
        }

        public override DefaultValueKind Kind => DefaultValueKind.Literal;
        public override object Value { get; }
    }
}
