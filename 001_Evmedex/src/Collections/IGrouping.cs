/*
 * Declares read-only element collections that carry two, three or four key values, so a group
 * offers Count and enumeration alongside its keys.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Collections {
    public interface IGrouping<TE, TK1, TK2> : IReadOnlyCollection<TE> {
        TK1 Key1 { get; }
        TK2 Key2 { get; }
    }
    public interface IGrouping<TE, TK1, TK2, TK3> : IReadOnlyCollection<TE> {
        TK1 Key1 { get; }
        TK2 Key2 { get; }
        TK3 Key3 { get; }
    }
    /// <summary>
    /// Each key keeps its own type parameter, so the keys may differ in type.
    /// </summary>
    public interface IGrouping<TE, TK1, TK2, TK3, TK4> : IReadOnlyCollection<TE> {
        TK1 Key1 { get; }
        TK2 Key2 { get; }
        TK3 Key3 { get; }
        TK4 Key4 { get; }
    }
}
