/*
 * Generates comparable tuple types at run time for a list of column accessors, and reads or parses
 * values of those types. For each new list, Create emits a public class with one private field,
 * one ItemN property and one constructor parameter per accessor, plus a CompareTo that compares
 * items in order, and caches the resulting accessor. Read feeds the constructor from consecutive
 * reader columns. TryParseValue rebuilds an instance from a JSON object whose itemN keys match the
 * camelCase names JsonOptions gives the ItemN properties.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.Encodings.Web;
using System.Text.Json;
using Evmedex.Collections;
using Evmedex.Utils;

namespace Evmedex.Data;

internal sealed class TupleAccessor : DataAccessor {
    /// <summary>
    /// CamelCase naming turns the generated ItemN properties into itemN keys, which is the form
    /// TryParseValue looks up. Indented output and relaxed escaping only change how the serialized
    /// text looks.
    /// </summary>
    public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions() {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        Encoder              = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        WriteIndented        = true
    };

    /// <summary>
    /// Cache of generated accessors, keyed by the name of their generated type and ignoring case.
    /// That name depends only on the short names of the element types, so lists with the same names
    /// in the same order map to one entry.
    /// </summary>
    private static readonly IMappedCollection<TupleAccessor, string> _Accessors = MappedCollection.Empty<TupleAccessor, string>(
        x
            => x.Map.Name,
        StringComparer.OrdinalIgnoreCase);

    private TupleAccessor(Type map, DataAccessor[] accessors) {
        Map       = map;
        Accessors = accessors;
    }

    public DataAccessor[] Accessors { get; }

    public override Type Map { get; }

    /// <summary>
    /// Reads one column per accessor, starting at index. With Integer and String accessors and
    /// index 3, columns 3 and 4 feed the generated constructor, which Activator.CreateInstance
    /// selects by the runtime types of the values read.
    /// </summary>
    public override object Read(DbDataReader reader, int index) {
        var tuple = new object?[Accessors.Length];
        for (var i = 0; i < Accessors.Length; i++) {
            tuple[i] = Accessors[i].Read(reader, index + i);
        }
        return Activator.CreateInstance(Map, tuple);
    }

    public override bool TryParseValue(string strValue, out object? value) {
        var op = JsonOptions;
        // System.Text.Json deserializes the values of an object-typed dictionary as JsonElement,
        // which is why the cast below is needed.
        if (JsonSerializer.Deserialize(strValue, typeof(IDictionary<string, object>), op) is IDictionary<string, object> values) {
            var p  = new object[Accessors.Length];
            var ts = new Type[Accessors.Length];

            for (var i = 0; i < Accessors.Length; i++) {
                var key   = $"item{i}";
                // CamelCase leaves item0 unchanged, so the JSON must carry item0, item1 and so on,
                // and a missing key throws KeyNotFoundException from the indexer.
                // JsonElement.ToString gives the raw text of a number and the unquoted content of
                // a string, which the element accessor then parses.
                var value2 = (JsonElement)values[op.PropertyNamingPolicy?.ConvertName(key) ?? key];
                // When an element fails to parse, its slot stays null, and reflection passes null
                // as the default value for a value-type parameter.
                if (Accessors[i].TryParseValue(value2.ToString(), out var v)) {
                    p[i] = v!;
                }
                ts[i] = Accessors[i].Map;
            }
            // Picks the public constructor whose parameter types are the accessors' Map types in
            // order, which is exactly the one Create emits.
            var constructor = Map.GetConstructor(BindingFlags.Instance | BindingFlags.Public, ts)!;
            value = constructor.Invoke(p);
            return value != null;
        }

        value = null;
        return false;
    }

    public static TupleAccessor Create(params DataAccessor[] accessorList) {
        // An empty list is rejected, and every element type must implement IComparable of itself:
        // int passes as IComparable<int>, while byte[] fails the next check.
        if (accessorList is not null && accessorList.Length < 1) throw new ArgumentException("至少需要提供一个数据访问器", nameof(accessorList));
        if (accessorList!.Any(a => !typeof(IComparable<>).MakeGenericType(a.Map).IsAssignableFrom(a.Map))) {
            throw new ArgumentException("所有访问器数据类型必须实现可比较性", nameof(accessorList));
        }
        // The second argument derives the key, "TA_Int32_String" for Integer and String accessors.
        // The third builds an accessor for a key not yet cached and uses that key as the generated
        // type's name.
        return _Accessors.GetOrAdd(accessorList!,
            x => $"TA_{string.Join("_", x.Select(a => a.Map.Name))}",
            (x, k) => {
                // Each new tuple type lives in its own run-only dynamic assembly with a generated
                // name.
                var options   = SymbolOptions.From(SymbolMembers.LowerAlphabetic | SymbolMembers.UpperAlphabetic, 8);
                var assemName = new AssemblyName(options.Generate());
                var module    = AssemblyBuilder.DefineDynamicAssembly(assemName, AssemblyBuilderAccess.Run).DefineDynamicModule(assemName.Name ?? options.Generate());
                var tb        = module.DefineType(k, TypeAttributes.Public);

                var compareType       = typeof(IComparable<>).MakeGenericType(tb);
                var compareMethodName = "CompareTo";
                tb.AddInterfaceImplementation(compareType);

                var items  = Enumerable.Range(0, x.Length).Select(i => new { Index = i, Accessor = x[i], Type = x[i].Map });
                var fields = new FieldBuilder[x.Length];
                var props  = new PropertyBuilder[x.Length];

                // FamANDAssem and Family OR together to the bit pattern of Public, so the emitted
                // ItemN accessors are public.
                var getSetAttr = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig | MethodAttributes.SpecialName;
                foreach (var item in items) {
                    var field = fields[item.Index] = tb.DefineField($"f{item.Index}", item.Type, FieldAttributes.Private);
                    var p     = props[item.Index]  = tb.DefineProperty($"Item{item.Index}", PropertyAttributes.HasDefault, item.Type, null);

                    var getMethodBuilder     = tb.DefineMethod($"get_Item{item.Index}", getSetAttr, item.Type, Type.EmptyTypes);
                    var getMethodIlGenerator = getMethodBuilder.GetILGenerator();
                    getMethodIlGenerator.Emit(OpCodes.Ldarg_0);
                    getMethodIlGenerator.Emit(OpCodes.Ldfld, field);
                    getMethodIlGenerator.Emit(OpCodes.Ret);

                    var setMethodBuilder     = tb.DefineMethod($"set_Item{item.Index}", getSetAttr, null, [item.Type]);
                    var setMethodIlGenerator = setMethodBuilder.GetILGenerator();
                    setMethodIlGenerator.Emit(OpCodes.Ldarg_0);
                    setMethodIlGenerator.Emit(OpCodes.Ldarg_1);
                    setMethodIlGenerator.Emit(OpCodes.Stfld, field);
                    setMethodIlGenerator.Emit(OpCodes.Ret);

                    p.SetGetMethod(getMethodBuilder);
                    p.SetSetMethod(setMethodBuilder);
                }

                var constructorType   = items.Select(a => a.Type).ToArray();
                var constructorAttr   = MethodAttributes.Public;
                // The constructor calls object's constructor, then stores argument N+1 into field
                // fN, since argument 0 is this. Ldarg_1 to Ldarg_3 are the short forms for the
                // first three parameters, and Ldarg_S covers the rest.
                var constructorIlGene = tb.DefineConstructor(constructorAttr, CallingConventions.Standard, constructorType).GetILGenerator();
                constructorIlGene.Emit(OpCodes.Ldarg_0);
                var baseConstru = typeof(object).GetConstructor(Type.EmptyTypes)!;
                constructorIlGene.Emit(OpCodes.Call, baseConstru);
                foreach (var item in items) {
                    constructorIlGene.Emit(OpCodes.Ldarg_0);
                    switch (item.Index) {
                        case 0 when constructorType.Length >= 1: constructorIlGene.Emit(OpCodes.Ldarg_1); break;
                        case 1 when constructorType.Length >= 2: constructorIlGene.Emit(OpCodes.Ldarg_2); break;
                        case 2 when constructorType.Length >= 3: constructorIlGene.Emit(OpCodes.Ldarg_3); break;
                        default:                                 constructorIlGene.Emit(OpCodes.Ldarg_S, (byte)(item.Index + 1)); break;
                    }
                    constructorIlGene.Emit(OpCodes.Stfld, fields[item.Index]);
                }
                constructorIlGene.Emit(OpCodes.Ret);

                // The same access bits again give Public. With Virtual, Final and NewSlot, the
                // method implicitly implements IComparable<T>.CompareTo for the generated type.
                var compareAttr   = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Final | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot;
                var ilGen         = tb.DefineMethod(compareMethodName, compareAttr, typeof(int), [tb]).GetILGenerator();
                // Declaration order matters: local 0 is later addressed as Stloc_0 and Ldloc_0
                // rather than through its builder.
                var localResult   = ilGen.DeclareLocal(typeof(int));
                var localIsNull   = ilGen.DeclareLocal(typeof(bool));
                var labelIsNull   = ilGen.DefineLabel();
                var labelIsNotZero = ilGen.DefineLabel();
                var labelResults  = ilGen.DefineLabel();
                var localResults  = new LocalBuilder[x.Length];
                var localItems    = new LocalBuilder?[x.Length];
                foreach (var item in items) {
                    localResults[item.Index] = ilGen.DeclareLocal(typeof(bool));
                    // Value-type items get a local so their address can be loaded for a direct
                    // call to CompareTo. Reference-type items are called through callvirt on the
                    // reference itself.
                    if (!item.Type.IsClass) {
                        localItems[item.Index] = ilGen.DeclareLocal(item.Type);
                    }
                }
                // If other is null, the result is 1 and the item loop is skipped, so any instance
                // sorts after null. Brfalse jumps to labelIsNull when other is not null.
                ilGen.Emit(OpCodes.Ldarg_1);
                ilGen.Emit(OpCodes.Ldnull);
                ilGen.Emit(OpCodes.Ceq);
                ilGen.Emit(OpCodes.Stloc, localIsNull);
                ilGen.Emit(OpCodes.Ldloc, localIsNull);
                ilGen.Emit(OpCodes.Brfalse_S, labelIsNull);
                ilGen.Emit(OpCodes.Ldc_I4_1);
                ilGen.Emit(OpCodes.Stloc_0);
                ilGen.Emit(OpCodes.Br, labelIsNotZero);
                ilGen.MarkLabel(labelIsNull);
                foreach (var item in items) {
                    ilGen.Emit(OpCodes.Ldarg_0);
                    ilGen.Emit(OpCodes.Call, props[item.Index].GetMethod!);
                    // Uses the element type's public CompareTo overload that takes that same type.
                    var cmpMethod = item.Type.GetMethod(compareMethodName, BindingFlags.Instance | BindingFlags.Public, [item.Type])!;
                    if (item.Type.IsClass) {
                        ilGen.Emit(OpCodes.Ldarg_1);
                        ilGen.Emit(OpCodes.Callvirt, props[item.Index].GetMethod!);
                        ilGen.Emit(OpCodes.Callvirt, cmpMethod);
                        ilGen.Emit(OpCodes.Stloc_0);
                    }
                    else {
                        ilGen.Emit(OpCodes.Stloc, localItems[item.Index]!);
                        ilGen.Emit(OpCodes.Ldloca, localItems[item.Index]!);
                        ilGen.Emit(OpCodes.Ldarg_1);
                        ilGen.Emit(OpCodes.Callvirt, props[item.Index].GetMethod!);
                        ilGen.Emit(OpCodes.Call, cmpMethod);
                        ilGen.Emit(OpCodes.Stloc_0);
                    }
                    // Items are compared left to right. The first non-zero result leaves the loop
                    // with that value in local 0, and if every item compares as zero the result is
                    // 0. Example: (1, "b") against (1, "a") gives 0 for the first item, then the
                    // positive string comparison is returned.
                    ilGen.Emit(OpCodes.Ldloc_0);
                    ilGen.Emit(OpCodes.Ldc_I4_0);
                    ilGen.Emit(OpCodes.Ceq);
                    ilGen.Emit(OpCodes.Stloc, localResults[item.Index]!);
                    ilGen.Emit(OpCodes.Ldloc, localResults[item.Index]!);
                    ilGen.Emit(OpCodes.Brfalse, labelResults);
                }
                ilGen.MarkLabel(labelResults);
                ilGen.Emit(OpCodes.Ldloc_0);
                ilGen.Emit(OpCodes.Stloc_0);
                ilGen.MarkLabel(labelIsNotZero);
                ilGen.Emit(OpCodes.Ldloc_0);
                ilGen.Emit(OpCodes.Ret);

                var cla  = tb.CreateType();
                _        = cla.GetConstructors();
                // The created type becomes the accessor's Map and the given list its Accessors, in
                // the same order as the constructor parameters.
                return new TupleAccessor(cla, x);
            });
    }
}
