/*
 * Builds ordered collections keyed on three or four keys. Every overload takes one key-extraction
 * function per key (element to key), a creation function that builds an element from its keys, and
 * an ordering for each key. It returns a new OrderedCollection typed as the matching ICollection
 * interface. The overloads differ only in how each ordering is supplied: an IComparer<T> is passed
 * as is, a Func<T,T,int> is wrapped by Comparer.Create, and a key with no ordering argument gets
 * the parameterless Comparer.Create<T>(), which is why such keys carry an IComparable<T>
 * constraint. No state is kept between calls, and the comparers always reach the constructor in
 * key order.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Collections
{
    public static partial class Collection
    {
        // ==========================================================================
        // Create a collection with:
        // 3 dimensions (Key1, Key2, Key3)
        // ==========================================================================

        public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE,TK1> eval1, Func<TE,TK2> eval2, Func<TE,TK3> eval3, Func<TK1,TK2,TK3,TE> creation, Func<TK1,TK1,int> comparing1, IComparer<TK2> comparer2) 
            where TK3 : IComparable<TK3>
        {
            // There is no ordering argument for Key3, so its comparer comes from the parameterless
            // Comparer.Create<TK3>(), which the IComparable<TK3> constraint allows. The comparing1
            // delegate is wrapped, and comparer2 goes through unchanged as the second comparer.
            return new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create(comparing1), comparer2, Comparer.Create<TK3>());
        }
        
        /// <summary>
        /// This is the same as the overload above, except that Key2's ordering is a delegate rather
        /// than an IComparer. It is wrapped the same way as Key1's, and Key3 still falls back to
        /// its natural ordering.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE,TK1> eval1, Func<TE,TK2> eval2, Func<TE,TK3> eval3, Func<TK1,TK2,TK3,TE> creation, Func<TK1,TK1,int> comparing1, Func<TK2,TK2,int> comparing2) 
            where TK3 : IComparable<TK3>
        {
            // The constructor receives (wrapped comparing1, wrapped comparing2, natural TK3), so
            // all three comparers are built here and none comes straight from the caller.
            return new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create<TK3>());
        }
        
        /// <summary>
        /// All three orderings arrive as IComparer instances, so no key type needs a constraint.
        /// Among the three-key overloads, this is the only one whose arguments all reach the
        /// constructor without wrapping.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE,TK1> eval1, Func<TE,TK2> eval2, Func<TE,TK3> eval3, Func<TK1,TK2,TK3,TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) 
        {
            return new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation,comparer1,comparer2,comparer3);
        }

        /// <summary>
        /// From this overload through the all-delegate one, each of the eight ways to mix IComparer
        /// and delegate across three keys appears once. The overload used is chosen by the type of
        /// each ordering argument, not by its name.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE,TK1> eval1, Func<TE,TK2> eval2, Func<TE,TK3> eval3, Func<TK1,TK2,TK3,TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3,TK3,int> comparing3) 
        {
            // Trace: for a caller passing (c1, c2, (a, b) => ...), the constructor gets c1, c2 and
            // the lambda wrapped by Comparer.Create, in that order.
            return new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, comparer1, comparer2, Comparer.Create(comparing3));
        }
        
        /// <summary>
        /// Only the middle ordering is a delegate here. Keys 1 and 3 keep the caller's IComparer
        /// objects, so the collection compares them with exactly those instances.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE,TK1> eval1, Func<TE,TK2> eval2, Func<TE,TK3> eval3, Func<TK1,TK2,TK3,TE> creation, IComparer<TK1> comparer1, Func<TK2,TK2,int> comparing2, IComparer<TK3> comparer3) 
        {
            return new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, comparer1, Comparer.Create(comparing2), comparer3);
        }
        
        /// <summary>
        /// Key1 keeps its IComparer, and Keys 2 and 3 are both delegates, each wrapped separately
        /// before construction.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE,TK1> eval1, Func<TE,TK2> eval2, Func<TE,TK3> eval3, Func<TK1,TK2,TK3,TE> creation, IComparer<TK1> comparer1, Func<TK2,TK2,int> comparing2, Func<TK3,TK3,int> comparing3) 
        {
            return new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, comparer1, Comparer.Create(comparing2), Comparer.Create(comparing3));
        }

        /// <summary>
        /// This mirrors the overload that takes a delegate only for Key2, with the delegate moved
        /// to Key1. Here only comparing1 is wrapped.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE,TK1> eval1, Func<TE,TK2> eval2, Func<TE,TK3> eval3, Func<TK1,TK2,TK3,TE> creation, Func<TK1,TK1,int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) 
        {
            return new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create(comparing1), comparer2, comparer3);
        }

        /// <summary>
        /// Keys 1 and 3 are delegates and Key2 is an IComparer. The wrapped comparers still land in
        /// positions one and three, so key order is kept.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE,TK1> eval1, Func<TE,TK2> eval2, Func<TE,TK3> eval3, Func<TK1,TK2,TK3,TE> creation, Func<TK1,TK1,int> comparing1, IComparer<TK2> comparer2, Func<TK3,TK3,int> comparing3) 
        {
            return new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create(comparing1), comparer2, Comparer.Create(comparing3));
        }
        
        /// <summary>
        /// Keys 1 and 2 are delegates and Key3 is an IComparer. Compared with the earlier overload
        /// that took the same two delegates, comparer3 here replaces Key3's natural ordering.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE,TK1> eval1, Func<TE,TK2> eval2, Func<TE,TK3> eval3, Func<TK1,TK2,TK3,TE> creation, Func<TK1,TK1,int> comparing1, Func<TK2,TK2,int> comparing2, IComparer<TK3> comparer3) 
        {
            return new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create(comparing1), Comparer.Create(comparing2), comparer3);
        }
        
        /// <summary>
        /// All three orderings are delegates, so every comparer passed on is produced by
        /// Comparer.Create, and no key type needs a constraint.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE,TK1> eval1, Func<TE,TK2> eval2, Func<TE,TK3> eval3, Func<TK1,TK2,TK3,TE> creation, Func<TK1,TK1,int> comparing1, Func<TK2,TK2,int> comparing2, Func<TK3,TK3,int> comparing3) 
        {
            return new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create(comparing3));
        }

        // ==========================================================================
        // Create a collection with:
        // 4 dimensions (Key1, Key2, Key3, Key4)
        // ==========================================================================

        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation) 
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
            where TK4 : IComparable<TK4>
        {
            // With no ordering arguments, all four keys use the parameterless
            // Comparer.Create<T>(), so every key type must implement IComparable of itself.
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>());
        }

        /// <summary>
        /// A lone comparer is matched to a key only by its type argument: IComparer&lt;TK4&gt;
        /// here, and IComparer&lt;TK3&gt;, IComparer&lt;TK2&gt; or IComparer&lt;TK1&gt; in sibling
        /// overloads of the same shape. When two key types are the same and both satisfy the
        /// constraints, more than one of these overloads fits a call, and the type alone cannot
        /// pick between them.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK4> comparer4) 
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
        {
            // Keys 1 to 3 get their natural comparers, and comparer4 fills the last slot
            // unchanged.
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(), comparer4);
        }

        /// <summary>
        /// This matches the overload above, except that Key4's ordering comes as a delegate and is
        /// wrapped with Comparer.Create&lt;TK4&gt; before being passed on.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK4,TK4,int> comparing4) 
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// Key3 is the only key given an explicit IComparer, so TK3 is left unconstrained while
        /// TK1, TK2 and TK4 must be IComparable.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK3> comparer3)
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            where TK4 : IComparable<TK4>
        {
            // Trace: the constructor receives (natural TK1, natural TK2, comparer3, natural TK4),
            // so only the third slot uses the caller's object.
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>());
        }

        /// <summary>
        /// This is the delegate form of the Key3-only overload. comparing3 is wrapped, and the
        /// other three keys keep their natural order.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK3,TK3,int> comparing3)  
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            where TK4 : IComparable<TK4>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>());
        }

        /// <summary>
        /// Keys 3 and 4 both take IComparer objects, which are passed through as given. Only TK1
        /// and TK2 still need IComparable.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK3> comparer3, IComparer<TK4> comparer4) 
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3, comparer4);
        }

        /// <summary>
        /// Key3 is an IComparer and Key4 a delegate. Only comparing4 is wrapped, and comparer3 goes
        /// through as is.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK3> comparer3, Func<TK4,TK4,int> comparing4)
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// This is the reverse mix of the overload above: Key3 is a delegate to wrap and Key4 an
        /// IComparer to pass through.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK3,TK3,int> comparing3, IComparer<TK4> comparer4)
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), comparer4);
        }

        /// <summary>
        /// Keys 3 and 4 are both delegates, so two comparers are built here, while Keys 1 and 2
        /// fall back to their natural orderings.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK3,TK3,int> comparing3, Func<TK4,TK4,int> comparing4)
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// This starts the group where Key2 has an explicit ordering. TK2 drops its constraint, and
        /// Keys 1, 3 and 4 keep natural comparers.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2)
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
            where TK4 : IComparable<TK4>
        {
            // comparer2 takes the second slot, and the other three slots come from the
            // parameterless Comparer.Create<T>().
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>());
        }

        /// <summary>
        /// This is the delegate version of the Key2-only overload. comparing2 is wrapped, and the
        /// rest of the comparer list is unchanged.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2)
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
            where TK4 : IComparable<TK4>
        {
            // Trace: the constructor gets (natural TK1, wrapped comparing2, natural TK3, natural
            // TK4).
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>());
        }

        /// <summary>
        /// Keys 2 and 4 are explicit IComparers with Keys 1 and 3 natural, so an ordering is
        /// supplied for every other key.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, IComparer<TK4> comparer4)
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(), comparer4);
        }

        /// <summary>
        /// Key2 is an IComparer and Key4 a delegate. Only comparing4 goes through Comparer.Create.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4)
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// Key2 is a delegate and Key4 an IComparer. This is the reverse of the overload above.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4) 
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), comparer4);
        }

        /// <summary>
        /// Keys 2 and 4 are both delegates, so two comparers are wrapped here, while Keys 1 and 3
        /// fall back to their natural order.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4)
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// Keys 2 and 3 are explicit IComparers, so only TK1 and TK4 must be IComparable.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
            where TK1 : IComparable<TK1>
            where TK4 : IComparable<TK4>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), comparer2, comparer3, Comparer.Create<TK4>());
        }

        /// <summary>
        /// Key2 is an IComparer, Key3 a delegate wrapped with Comparer.Create&lt;TK3&gt;, and Key4
        /// is natural.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
            where TK1 : IComparable<TK1>
            where TK4 : IComparable<TK4>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>());
        }

        /// <summary>
        /// Key2 is a delegate to wrap, Key3 an IComparer to pass through, and Key4 is natural.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
            where TK1 : IComparable<TK1>
            where TK4 : IComparable<TK4>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2), comparer3, Comparer.Create<TK4>());
        }

        /// <summary>
        /// Keys 2 and 3 are both delegates, and the outer keys 1 and 4 use their natural ordering.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
            where TK1 : IComparable<TK1>
            where TK4 : IComparable<TK4>
        {
            // The comparer arguments follow key order, first to fourth, so swapping two of them
            // would order the collection by the wrong key.
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(
                eval1, 
                eval2, 
                eval3, 
                eval4, 
                creation, 
                Comparer.Create<TK1>(), 
                Comparer.Create<TK2>(comparing2), 
                Comparer.Create<TK3>(comparing3), 
                Comparer.Create<TK4>());
        }

        /// <summary>
        /// Keys 2 to 4 are all explicit, so only TK1 is constrained. This overload and the seven
        /// after it give one overload for each IComparer/delegate mix of those three keys.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
            where TK1 : IComparable<TK1>
        {
            // Apart from the natural Key1 comparer, every comparer passed here is the caller's own
            // object.
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), comparer2, comparer3, comparer4);
        }

        /// <summary>
        /// Key4 is the only delegate among the three explicit orderings, so Comparer.Create runs
        /// once, for Key4.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
            where TK1 : IComparable<TK1>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), comparer2, comparer3, Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// Key3 is the only delegate here. Keys 2 and 4 pass their IComparer objects through.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
            where TK1 : IComparable<TK1>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(comparing3), comparer4);
        }

        /// <summary>
        /// Key2 is an IComparer, and Keys 3 and 4 are delegates, each wrapped on its own.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
            where TK1 : IComparable<TK1>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// Key2 is the only delegate. Keys 3 and 4 come in as IComparers.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, IComparer<TK4> comparer4) 
            where TK1 : IComparable<TK1>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2), comparer3, comparer4);
        }

        /// <summary>
        /// Keys 2 and 4 are delegates and Key3 an IComparer, so the wrapped and passed-through
        /// comparers alternate in the argument list.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
            where TK1 : IComparable<TK1>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2), comparer3, Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// Keys 2 and 3 are delegates and Key4 an IComparer.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
            where TK1 : IComparable<TK1>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3), comparer4);
        }

        /// <summary>
        /// Every ordering except Key1's comes as a delegate. Counting the whole run since the
        /// all-natural overload, each of the 27 natural/IComparer/delegate mixes for keys 2 to 4
        /// appears exactly once, always with Key1 natural.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
            where TK1 : IComparable<TK1>
        {
            // Trace: three Comparer.Create calls wrap comparing2, comparing3 and comparing4, and
            // Key1's comparer comes from the parameterless form.
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>(comparing4));
        }
        
        /********************************************/
        // Comparer first
           
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1)
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
            where TK4 : IComparable<TK4>
        {
            // Key1 is ordered by the caller's comparer1, and the three later keys use their
            // natural comparers, which is why only TK2 to TK4 carry constraints.
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>());
        }
           
        /// <summary>
        /// This is the delegate form of the overload above: comparing1 is wrapped, and Keys 2 to 4
        /// stay natural.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1)
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
            where TK4 : IComparable<TK4>
        {
            // Trace: the constructor receives (wrapped comparing1, natural TK2, natural TK3,
            // natural TK4).
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>());
        }   
        
        /// <summary>
        /// Keys 1 and 4 take IComparers, and the middle two keys use their natural order.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK4> comparer4) 
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(), comparer4);
        }

        /// <summary>
        /// Key1 is an IComparer and Key4 a delegate, so only comparing4 is wrapped.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK4, TK4, int> comparing4) 
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
        {
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4));
        }
        
        /// <summary>
        /// Key1 is a delegate and Key4 an IComparer. This is the reverse of the overload above,
        /// with Keys 2 and 3 still natural.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK4> comparer4) 
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
        {
            // The comparers are passed in key order: wrapped comparing1 first, the two natural
            // comparers next, and comparer4 last, unchanged.
            return new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(), comparer4);
        }
    }
}
