/*
 * Builds composite accessors whose values are instances of types generated at runtime with
 * Reflection.Emit. Each generated type holds one field per member accessor, exposes it as property
 * ItemN, fills all fields through one constructor, and implements IComparable<T> by comparing the
 * fields in order. Create emits and caches one type per list of member types. Read then fills an
 * instance from consecutive columns, and TryParseValue fills one from a JSON object keyed by
 * JsonOptions' naming policy.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.Encodings.Web;
using System.Text.Json;
using Evmedex.Collections;
using Evmedex.Utils;

namespace Evmedex.Data;

internal sealed class TupleAccessor : DataAccessor
{
    /// <summary>
    /// The camel-case policy also produces the keys TryParseValue looks up (item0, item1, ...); the
    /// encoder and indentation settings only matter when JSON is written.
    /// </summary>
    public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        WriteIndented = true,
    };

    /// <summary>
    /// Cache of generated accessors, keyed by the generated type's Name without regard to case;
    /// Create builds its key as that same name so that a repeated list of types reuses one type.
    /// </summary>
    private static readonly IMappedCollection<TupleAccessor, string> _Accessors = MappedCollection.Empty((TupleAccessor x) => x.Map.Name, StringComparer.OrdinalIgnoreCase);

    private TupleAccessor(Type map, DataAccessor[] accessors) {
        Map = map;
        Accessors = accessors;
    }

    public DataAccessor[] Accessors { get; }

    public override Type Map { get; }

    /// <summary>
    /// Member i reads column index + i, so two accessors starting at index 3 consume columns 3 and
    /// 4; the values go positionally to the generated constructor.
    /// </summary>
    public override object? Read(DbDataReader reader, int index)
    {
        var values = new object?[ Accessors.Length ];
        for(int i = 0; i < Accessors.Length; i++) {
            values[ i ] = Accessors[ i ].Read(reader, index + i);
        }
        return Activator.CreateInstance(Map, values);
    }

    public override bool TryParseValue(string? strValue, out object? value)
    {
        var options = TupleAccessor.JsonOptions;
        // A JSON null literal yields no dictionary and falls through to false. A missing itemN key
        // throws KeyNotFoundException from the dictionary indexer.
        if(JsonSerializer.Deserialize(strValue!, typeof(IDictionary<string, object?>), options) is IDictionary<string, object?> jsonObject) {
            var values = new object?[ Accessors.Length ];
            var types = new Type[ Accessors.Length ];
            for(int i = 0; i < Accessors.Length; i++) {
                string name = "item" + i;
                // Values arrive as JsonElement; ToString gives the raw text for numbers and the
                // unquoted content for strings, which is then handed to the member's own parser.
                var jvalue = (JsonElement) jsonObject[ options.PropertyNamingPolicy?.ConvertName(name) ?? name ]!;
                // A member that fails to parse leaves null in its slot instead of aborting; Invoke
                // turns null into the type's default, so "x" for an int member becomes 0.
                if(Accessors[ i ].TryParseValue(jvalue.ToString(), out var v)) {
                    values[ i ] = v;
                }
                types[ i ] = Accessors[ i ].Map;
            }
            // Looked up by the exact member types, in order, which matches the constructor Create
            // emitted.
            var maybeCtor = Map.GetConstructor(BindingFlags.Instance | BindingFlags.Public, types);
            Debug.Assert(maybeCtor != null);
            value = maybeCtor.Invoke(values);
            return value != null;
        }
        value = null;
        return false;
    }

    public static TupleAccessor Create(params DataAccessor[] accessorList)
    {
        if(accessorList is not null && accessorList.Length < 1)
            throw new ArgumentException("至少需要提供一个数据访问器", nameof(accessorList));
        // Every member type must implement IComparable of itself, because the emitted CompareTo
        // calls each member's typed CompareTo; int passes, while bool[] is rejected.
        if(accessorList.Any(a => !typeof(IComparable<>).MakeGenericType(a.Map).IsAssignableFrom(a.Map)))
            throw new ArgumentException("所有访问器数据类型必须实现可比较性", nameof(accessorList));
        // The key joins the member type names, so int and string give "TA_Int32_String". The new
        // type is defined with that name, which makes its Name equal the cache key.
        return _Accessors.GetOrAdd(accessorList,
            x => "TA_" + string.Join('_', x.Select(a => a.Map.Name)),
            (x, k) => {
                SymbolOptions options = SymbolOptions.From(SymbolMembers.Letter, 8);
                // Each tuple type lives in its own run-only dynamic assembly, named by the
                // SymbolOptions generator.
                var an = new AssemblyName(options.Generate(null)); 
                AssemblyBuilder assemblyBuilder = AssemblyBuilder.DefineDynamicAssembly(
                    an, AssemblyBuilderAccess.Run
                );
                ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule(an.Name ?? options.Generate(null));
                TypeBuilder typeBuilder = moduleBuilder.DefineType(k, TypeAttributes.Public);

                // The interface is closed over the type under construction, so CompareTo takes the
                // generated type itself as its argument.
                Type interToImplement = typeof(IComparable<>).MakeGenericType(typeBuilder);
                string comparerMethod = nameof(IComparable.CompareTo);
                typeBuilder.AddInterfaceImplementation(interToImplement);
                // 定义字段和属性
                var fields = from i in Enumerable.Range(0, x.Length)
                             select (Index: i, Accessor: x[ i ], Type: x[ i ].Map);
                var fieldBuilders = new FieldBuilder[ x.Length ];
                var propertyBuilders = new PropertyBuilder[ x.Length ];

                // 属性访问器方法属性
                var methodAttrs = MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.HideBySig | MethodAttributes.SpecialName;
                // Family and FamANDAssem together set the same access bits as Public (4 | 2 = 6),
                // so the property accessors are public.
                ILGenerator il;
                // Each member gets a private field fN and a property ItemN whose getter and setter
                // only load and store that field.
                foreach(var item in fields) {
                    // 定义字段
                    var fieldBuilder = fieldBuilders[ item.Index ] = typeBuilder.DefineField("f" + item.Index, item.Type, FieldAttributes.Private);

                    var propertyBuilder = propertyBuilders[ item.Index ] = typeBuilder.DefineProperty("Item" + item.Index, System.Reflection.PropertyAttributes.HasDefault, item.Type, null);
                    var getMethod = typeBuilder.DefineMethod("get_Item" + item.Index, methodAttrs, item.Type, Type.EmptyTypes); ;
                    il = getMethod.GetILGenerator();
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldfld, fieldBuilder);
                    il.Emit(OpCodes.Ret);

                    var setMethod = typeBuilder.DefineMethod("set_Item" + item.Index, methodAttrs, null, new[] { item.Type });
                    il = setMethod.GetILGenerator();
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Stfld, fieldBuilder);
                    il.Emit(OpCodes.Ret);

                    propertyBuilder.SetGetMethod(getMethod);
                    propertyBuilder.SetSetMethod(setMethod);
                }

                // 获取所有字段类型
                var fieldTypes = fields.Select(a => a.Type).ToArray();

                // 定义构造函数
                var ctorAttrs = MethodAttributes.Public;
                // One parameter per field, in member order, which is also the order Read and
                // TryParseValue pass values in.
                var ctor = typeBuilder.DefineConstructor(ctorAttrs, CallingConventions.Standard, fieldTypes);
                var ctorIL = ctor.GetILGenerator();

                // 调用基类构造函数
                ctorIL.Emit(OpCodes.Ldarg_0);
                var maybeBaseCtor = typeof(object).GetConstructor(Type.EmptyTypes);
                // The object constructor must run on the new instance before its fields are
                // stored.
                ctorIL.Emit(OpCodes.Call, maybeBaseCtor!); // 调用object构造函数

                // 初始化字段
                foreach(var field in fields) {
                    ctorIL.Emit(OpCodes.Ldarg_0);

                    // Argument 0 is the instance, so field i comes from argument i + 1. The first
                    // three use short opcodes and the rest use Ldarg_S: field 4 loads argument 5.
                    // Ldarg_S takes a byte, so argument indices go up to 255.
                    switch(field.Index) {
                        case 0:
                            ctorIL.Emit(OpCodes.Ldarg_1);
                            break;
                        case 1:
                            ctorIL.Emit(OpCodes.Ldarg_2);
                            break;
                        case 2:
                            ctorIL.Emit(OpCodes.Ldarg_3);
                            break;
                        default:
                            ctorIL.Emit(OpCodes.Ldarg_S, (byte) (field.Index + 1));
                            break;
                    }
                    ctorIL.Emit(OpCodes.Stfld, fieldBuilders[ field.Index ]);
                }

                ctorIL.Emit(OpCodes.Ret);

                var compareToAttrs = MethodAttributes.Public
                      | MethodAttributes.HideBySig
                      | MethodAttributes.Virtual
                      | MethodAttributes.Final
                      | MethodAttributes.Family
                      | MethodAttributes.FamANDAssem
                      | MethodAttributes.NewSlot;
                // Public, virtual, final and new-slot with the IComparable<T> signature, so the
                // runtime matches it to the interface method by name.
                var method = typeBuilder.DefineMethod(comparerMethod, compareToAttrs, typeof(int), new Type[] { typeBuilder });
                il = method.GetILGenerator();

                // Slots follow declaration order: 0 holds the latest member comparison, 1 the null
                // flag, 2 the value returned. The Stloc_0, Ldloc_0, Stloc_2 and Ldloc_2 below rely
                // on this order.
                var result = il.DeclareLocal(typeof(int));
                var rhsIsNull = il.DeclareLocal(typeof(bool));
                il.DeclareLocal(typeof(int));

                var _if0 = il.DefineLabel();
                var _if0end = il.DefineLabel();
                var _loopEnd = il.DefineLabel();
                var comparerMemberResults = new LocalBuilder[ x.Length ];  // 每个字段对比结果
                var propertyValues = new LocalBuilder[ x.Length ];         // 每个属性值
                var propertyComparerLabels = new Label[ x.Length ];        // 每个字段对比完成后标签

                foreach(var field in fields) {
                    comparerMemberResults[ field.Index ] = il.DeclareLocal(typeof(bool));
                    // Value-type members get a local whose address CompareTo is called on, rather
                    // than via callvirt.
                    if(!field.Type.IsClass) {
                        propertyValues[ field.Index ] = il.DeclareLocal(field.Type);
                    }
                }

                // 检查对象是否为空
                il.Emit(OpCodes.Ldarg_1);
                // A null argument sets the result to 1, so any instance compares after null.
                il.Emit(OpCodes.Ldnull);
                il.Emit(OpCodes.Ceq);
                il.Emit(OpCodes.Stloc, rhsIsNull);
                il.Emit(OpCodes.Ldloc, rhsIsNull);
                il.Emit(OpCodes.Brfalse_S, _if0);
                il.Emit(OpCodes.Ldc_I4_1);
                il.Emit(OpCodes.Stloc_2);
                il.Emit(OpCodes.Br, _if0end);

                il.MarkLabel(_if0);
                // Members are compared in declaration order, and the loop leaves at the first
                // non-zero result. For (1, "b") against (1, "a"), member 0 gives 0, and the string
                // comparison's positive value is returned. If all members are equal, the last
                // comparison, 0, is returned.
                foreach(var field in fields) {
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Call, propertyBuilders[ field.Index ].GetMethod!);
                    MethodInfo compareMethod = field.Type.GetMethod(comparerMethod,
                        BindingFlags.Public | BindingFlags.Instance, new Type[] { field.Type })!;

                    // Reference members call CompareTo virtually on this instance's value, with
                    // the argument's value as parameter. Value members go through their local's
                    // address instead.
                    if(field.Type.IsClass) {
                        il.Emit(OpCodes.Ldarg_1);
                        il.Emit(OpCodes.Callvirt, propertyBuilders[ field.Index ].GetMethod!);
                        il.Emit(OpCodes.Callvirt, compareMethod);
                        il.Emit(OpCodes.Stloc_0);
                    }
                    else {
                        il.Emit(OpCodes.Stloc, propertyValues[ field.Index ]);
                        il.Emit(OpCodes.Ldloca, propertyValues[ field.Index ]);
                        il.Emit(OpCodes.Ldarg_1);
                        il.Emit(OpCodes.Callvirt, propertyBuilders[ field.Index ].GetMethod!);
                        il.Emit(OpCodes.Call, compareMethod);
                        il.Emit(OpCodes.Stloc_0);
                    }
                    il.Emit(OpCodes.Ldloc_0);
                    il.Emit(OpCodes.Ldc_I4_0);
                    il.Emit(OpCodes.Ceq);
                    il.Emit(OpCodes.Stloc, comparerMemberResults[ field.Index ]);
                    il.Emit(OpCodes.Ldloc, comparerMemberResults[ field.Index ]);
                    // Brfalse jumps when the equality flag is false, that is, when this member's
                    // comparison was non-zero.
                    il.Emit(OpCodes.Brfalse, _loopEnd);
                }
                il.MarkLabel(_loopEnd);
                il.Emit(OpCodes.Ldloc_0);
                il.Emit(OpCodes.Stloc_2);
                il.MarkLabel(_if0end);
                il.Emit(OpCodes.Ldloc_2);
                il.Emit(OpCodes.Ret);

                // CreateType finishes the type; the accessor keeps the member accessors in their
                // given order for Read and TryParseValue.
                var typeCreated = typeBuilder.CreateType()!;
                var ctors = typeCreated.GetConstructors(BindingFlags.Instance | BindingFlags.Public);
                Debug.Assert(ctors.Length != 0);
                return new TupleAccessor(typeCreated, x);
            }
        );
    }
}
