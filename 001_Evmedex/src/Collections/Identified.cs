/*
 * Read-only holders that pair a comparable struct key with one to four payload values, each
 * exposing the key through IIdentified<TK> so the identified collections can order and search
 * them.
 */
namespace Evmedex.Collections {
    public sealed class Identified<T, TK>(TK id, T body) : IIdentified<TK> where TK : struct, IComparable<TK> {
        public TK Id => id;

        public T Body => body;
    }

    public class Identified<T1, T2, TK>(TK id, T1 body1, T2 body2) : IIdentified<TK> where TK : struct, IComparable<TK> {
        public TK Id => id;

        public T1 Body1 => body1;
        public T2 Body2 => body2;
    }

    /// <summary>
    /// Each larger arity extends the previous one, so it can stand wherever the smaller form is
    /// expected.
    /// </summary>
    public class Identified<T1, T2, T3, TK>(TK id, T1 body1, T2 body2, T3 body3) : Identified<T1, T2, TK>(id, body1, body2) where TK : struct, IComparable<TK> {
        public T3 Body3 => body3;
    }

    public sealed class Identified<T1, T2, T3, T4, TK>(TK id, T1 body1, T2 body2, T3 body3, T4 body4) : Identified<T1, T2, T3, TK>(id, body1, body2, body3) where TK : struct, IComparable<TK> {
        public T4 Body4 => body4;
    }
}
