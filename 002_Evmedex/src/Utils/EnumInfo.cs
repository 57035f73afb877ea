/*
 * Builds and caches, for each enum type, a reflected list of members sorted by value. Each member
 * pairs its numeric value with its Description attribute text, or with the field name when there
 * is no attribute. Load is the entry point: it rejects types that are not enums, then creates each
 * EnumInfo once under a shared lock and reuses it. GetDescription maps a value to text, and for
 * Flags enums falls back to a comma-joined list of the matching members.
 */
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Text;

namespace Evmedex.Utils;

public sealed class EnumMember(int id, string desc)
{
    public int Id { get; } = id;
    public string Description { get; } = desc;
}

public sealed class EnumInfo : IEnumerable<EnumMember>
{
    private static readonly object _EnumLock = new object();

    /// <summary>
    /// Cache of built EnumInfo objects keyed by enum type, read and written only inside the
    /// _EnumLock block in Load.
    /// </summary>
    private static readonly Dictionary<Type, EnumInfo> _EnumInfos = [];

    private EnumInfo(Type enumType)
    {
        Name = enumType.Name;
        Flags = enumType.IsDefined(typeof(FlagsAttribute));
        // The public static fields of an enum are exactly its named values; ordering them by Id
        // lets GetDescription walk them from largest to smallest.
        Members = enumType.GetFields(BindingFlags.Static | BindingFlags.Public).Select(fi =>
        {
            var da = fi.GetCustomAttribute<DescriptionAttribute>();
            return da is not null ?
                new EnumMember((int)fi.GetValue(null), da.Description) :
                new EnumMember((int)fi.GetValue(null), fi.Name!);
        }).Where(x => x is not null).OrderBy(x => x.Id).ToArray();
    }

    public string Name { get; }
    public bool Flags { get; }
    public EnumMember[] Members { get; }

    public string GetDescription(int value)
    {
        var member = Members.FirstOrDefault(m => m.Id == value);
        if (member is not null)
        {
            return member.Description;
        }

        // For a Flags value with no exact member, members are peeled off from the largest Id down.
        // With Read=1, Write=2, Exec=4 and value 5, Exec matches and leaves 1, Write is skipped,
        // and Read matches and leaves 0, giving "Exec,Read".
        if (Flags && value > 0)
        {
            StringBuilder sb = new();
            foreach (var em in Members.Reverse())
            {
                if ((em.Id & value) == em.Id)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(',');
                    }
                    sb.Append(em.Description);
                    // 计算剩下的数字
                    value -= em.Id;
                    if (value == 0)
                    {
                        break;
                    }
                }
            }
            if (sb.Length > 0)
            {
                return sb.ToString();
            }
        }
        // Reached when a non-Flags enum has no exact member, when the value is not positive, or
        // when no flag combination matched.
        return null;
    }

    public IEnumerator<EnumMember> GetEnumerator()
    {
        return ((IEnumerable<EnumMember>)Members).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return Members.GetEnumerator();
    }

    public static EnumInfo Load(Type enumType)
    {
        if (!enumType.IsEnum)
        {
            throw new ArgumentException($"{enumType}不是枚举类型。");
        }
        lock (_EnumLock)
        {
            if (_EnumInfos.ContainsKey(enumType))
            {
                return _EnumInfos[enumType];
            }
            EnumInfo info = new(enumType);
            _EnumInfos.Add(enumType, info);
            return info;
        }
    }
    public static EnumInfo Load<T>()
    {
        return Load(typeof(T));
    }
    public static string GetDescription<T>(T enumValue) where T : IConvertible
    {
        return Load<T>().GetDescription(enumValue.ToInt32(null));
    }
}
