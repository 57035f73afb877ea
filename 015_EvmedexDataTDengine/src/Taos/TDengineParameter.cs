// Written for the build: the driver's parameter and the collection a command holds them in.
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Data.TDengine.Taos
{
    /// <summary>
    /// TDengineCommand reads only Value from each parameter when it binds; the name, DbType,
    /// Direction, Size and the other settings are stored here but Run never reads them, so setting
    /// DbType does not change how a value binds.
    /// </summary>
    public sealed class TDengineParameter : DbParameter
    {
        public TDengineParameter()
        {
        }

        /// <summary>
        /// The name serves only lookups through the collection; the parameter's position in the
        /// collection decides which '?' its value fills.
        /// </summary>
        public TDengineParameter(string name, object? value)
        {
            ParameterName = name;
            Value = value;
        }

        public override DbType DbType { get; set; } = DbType.Object;

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        [AllowNull]
        public override string ParameterName { get; set; } = string.Empty;

        public override int Size { get; set; }

        [AllowNull]
        public override string SourceColumn { get; set; } = string.Empty;

        public override bool SourceColumnNullMapping { get; set; }

        public override object? Value { get; set; }

        /// <summary>
        /// Puts back the same Object default the property starts with.
        /// </summary>
        public override void ResetDbType() => DbType = DbType.Object;
    }

    /// <summary>
    /// The parameters of a command, in the order they bind its placeholders.
    /// </summary>
    public sealed class TDengineParameterCollection : DbParameterCollection
    {
        /// <summary>
        /// This list is internal so TDengineCommand.Run can enumerate it directly. List order alone
        /// maps parameters to placeholders, so Insert and RemoveAt shift every later value onto
        /// another '?'.
        /// </summary>
        internal readonly List<TDengineParameter> Items = [];

        public override int Count => Items.Count;

        public override object SyncRoot => ((ICollection)Items).SyncRoot;

        public override int Add(object value)
        {
            // Anything other than a TDengineParameter throws InvalidCastException here; the
            // returned index is the new last position, for example 2 after a third Add.
            Items.Add((TDengineParameter)value);
            return Items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (var value in values)
                Add(value);
        }

        public override void Clear() => Items.Clear();

        public override bool Contains(object value) => Items.Contains((TDengineParameter)value);

        public override bool Contains(string value) => IndexOf(value) >= 0;

        public override void CopyTo(Array array, int index) => ((ICollection)Items).CopyTo(array, index);

        public override IEnumerator GetEnumerator() => Items.GetEnumerator();

        public override int IndexOf(object value) => Items.IndexOf((TDengineParameter)value);

        /// <summary>
        /// Names compare with ordinal, case-sensitive equality; with duplicate names the first one
        /// wins, and a name that is not found gives -1.
        /// </summary>
        public override int IndexOf(string parameterName) => Items.FindIndex(p => p.ParameterName == parameterName);

        public override void Insert(int index, object value) => Items.Insert(index, (TDengineParameter)value);

        public override void Remove(object value) => Items.Remove((TDengineParameter)value);

        public override void RemoveAt(int index) => Items.RemoveAt(index);

        /// <summary>
        /// A name that is not present gives index -1, and RemoveAt(-1) throws
        /// ArgumentOutOfRangeException; the name lookups below fail the same way on the -1 index.
        /// </summary>
        public override void RemoveAt(string parameterName) => RemoveAt(IndexOf(parameterName));

        protected override DbParameter GetParameter(int index) => Items[index];

        protected override DbParameter GetParameter(string parameterName) => Items[IndexOf(parameterName)];

        protected override void SetParameter(int index, DbParameter value) => Items[index] = (TDengineParameter)value;

        protected override void SetParameter(string parameterName, DbParameter value) => Items[IndexOf(parameterName)] = (TDengineParameter)value;
    }
}
