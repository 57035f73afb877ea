/*
 * Builds and caches, per enum type, a collection of items holding each member's integer value,
 * name and description, and turns enum values into display titles from it. GetTitle looks a value
 * up in the collection from GetListItems. A value that is not a member is split into its set flags
 * for a [Flags] enum; otherwise it goes to the undefined callback or to the enum's own ToString.
 * Each type's collection is built once under a lock and returned thereafter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

using Evmedex.Collections;

namespace Evmedex.Utils
{
    /// <summary>
    /// 枚举类型工具
    /// </summary>
    public static class EnumObjects
    {
        /// <summary>
        /// ToString supplies the title: the description when it is non-empty, else the member name.
        /// </summary>
        private sealed class EnumObject: IIdentified,  INamed
        {
            /// <inheritdoc />
            public int Id { get; set; }

            /// <inheritdoc />
            public string Name { get; set; }

            /// <inheritdoc />
            public string Description { get; set; }
            public override string ToString()
            {
                return String.IsNullOrEmpty ( this.Description ) ? this.Name : this.Description;
            }
        }

        /// <summary>
        /// Entries are never removed, so each enum type is reflected over once and callers share
        /// the same collection.
        /// </summary>
        private static readonly Dictionary<Type, IdentifiedObjectCollection<IIdentified>> _ItemsList 
            = new Dictionary<Type, IdentifiedObjectCollection<IIdentified>> (  );
        private static readonly object _ItemsLocker = new object();

        private static readonly Type FlagsType = typeof(FlagsAttribute);
        
        /// <summary>
        /// 获取枚举值的显示标题
        /// </summary>
        public static string GetTitle(object enumValue, Func<object, string> undefined = null)
        {
            var type = enumValue.GetType();
            var itemIndexer = GetListItems(type);

            // These unboxing casts need the enum's underlying type to be int; other underlying
            // types throw InvalidCastException.
            if (itemIndexer.Contains((int)enumValue))
                return itemIndexer[(int)enumValue].ToString();

            // Example: [Flags] with Read=1, Write=2, Exec=4 and value 3 gives Read and Write
            // titles joined by a comma; 0 with no zero member gives an empty string, and undefined
            // is not called.
            if (type.IsDefined(FlagsType))
            {
                return string.Join(",",
                    itemIndexer.Where(x => x.Id != 0 && (x.Id & (int)enumValue) == x.Id)
                        .Select(x => x.ToString()));
            }

            if (undefined != null)
                return undefined(enumValue);

            return enumValue.ToString();
        }

        /// <summary>
        /// 获取枚举值的显示标题
        /// </summary>
        public static string GetTitle<TNum>(TNum enumValue)
        {
            // The undefined argument is passed so that the object overload is called, not this one again.
            return GetTitle((object) enumValue, null);
        }

        /// <summary>
        /// 获取指定类型的项目列表
        /// </summary>
        public static IdentifiedObjectCollection<IIdentified> GetListItems(Type enumType)
        {
            lock (_ItemsLocker)
            {
                if (_ItemsList.ContainsKey(enumType))
                {
                    return _ItemsList[enumType];
                }


                var items = new IdentifiedObjectCollection<IIdentified>();

                // An enum's public static fields are exactly its members; the instance field
                // holding the value is excluded.
                foreach (var fi in enumType.GetFields(BindingFlags.Static | BindingFlags.Public))
                {
                    var att = fi.GetCustomAttribute<DescriptionAttribute>();
                    // An empty attribute text falls back to the member name; without the attribute
                    // the description stays empty, so ToString still shows the name.
                    if (att != null)
                    {
                        var desc = att.Description;
                        // 如果 contetn 对象的 Description 为空，则指定其为 Name 的值
                        if (string.IsNullOrEmpty(desc))
                        {
                            desc = fi.Name;
                        }
                        items.AddOrUpdate(new EnumObject()
                        {
                            Id = (int) fi.GetValue(null),
                            Name = fi.Name,
                            Description = desc
                        });
                    }
                    else
                    {
                        items.AddOrUpdate(new EnumObject()
                        {
                            Id = (int) fi.GetValue(null),
                            Name = fi.Name,
                            Description = String.Empty
                        });
                    }
                }
                // Added while the lock is still held, so the earlier ContainsKey check keeps Add
                // from meeting a duplicate.
                _ItemsList.Add(enumType, items);
                return items;
            }
        }

        /// <summary>
        /// 获取指定类型的项目列表
        /// </summary>
        /// <typeparam name="TEnum"></typeparam>
        public static IdentifiedObjectCollection<IIdentified> GetListItems<TEnum>() 
        {
            return GetListItems(typeof(TEnum));
        }

        

        /// <summary>
        /// 获取指定类型的项目列表
        /// </summary>
        public static IEnumerable<TResult> GetListItems<TEnum, TResult>(Func<IIdentified, INamed, TResult> converting)
        {
            // Every item is an EnumObject, so the INamed argument is never null.
            return GetListItems(typeof(TEnum)).Select(eo => converting(eo, eo as INamed));
        }
    }
}
