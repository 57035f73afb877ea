/*
 * Exposes an Id whose type is a comparable value type.
 */
using System;

namespace Evmedex {
    public interface IIdentified<T> where T : struct, IComparable<T> {
        T Id { get; }
    }
}
