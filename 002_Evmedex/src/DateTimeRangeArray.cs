/*
 * Keeps a set of end-exclusive time ranges in a list sorted by start, merging each added range
 * into the ranges it overlaps or reaches so that the stored ranges do not overlap. Add and
 * Contains both rely on Find, a binary search over that order. The constructor, the union operator
 * and the intersection operator all build their results through Add, so their results keep the
 * same ordering.
 */
namespace Evmedex
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 表示一个时间范围的集合。
    /// </summary>
    public sealed class DateTimeRangeArray : IReadOnlyCollection<DateTimeRange>
    {
        public static readonly DateTimeRangeArray Empty = new DateTimeRangeArray();

        private readonly List<DateTimeRange> _List;

        public DateTimeRangeArray() { this._List = new List<DateTimeRange>(); }
        public DateTimeRangeArray( IEnumerable<DateTimeRange> ranges) { this._List = new List<DateTimeRange>(); this.AddRanges( ranges ); }

        /// <summary>
        /// Places a time relative to the range at index. It returns 1 when the range starts after
        /// the time, -1 when the range ends at or before it (End is exclusive), and 0 when the
        /// range holds it.
        /// </summary>
        private int Compare( int index, DateTime dateTime )
        {
            var item = this._List[index];
            if( item.Begin > dateTime ) return 1;
            if( item.End <= dateTime ) return -1;
            return 0;
        }

        /// <summary>
        /// Binary search over the sorted list. On a hit, index is the range holding the time. On a
        /// miss, index is the insertion point: the first range that starts after the time, or Count
        /// when there is none. Example: with [1,3),[5,7), time 4 misses with index 1, and time 7
        /// misses with index 2 because 7 is not inside [5,7).
        /// </summary>
        private bool Find( DateTime dateTime, out int index )
        {
            int i = 0, j = this._List.Count - 1;
            while( i <= j )
            {
                index = ( i + j ) >> 1;
                var result = this.Compare( index, dateTime );
                if( result == 0 ) return true;
                if( result < 0 ) i = index + 1;
                else j = index - 1;
            }
            index = i;
            return false;
        }

        public int Count => this._List.Count;

        /// <summary>
        /// The ranges are kept apart, so no span of time is counted twice in this sum.
        /// </summary>
        public TimeSpan TimeSpan => TimeSpan.FromMilliseconds( _List.Sum( dtr => dtr.TimeSpan.TotalMilliseconds ) );

        public void Add( DateTimeRange range )
        {
            if( this._List.Count == 0 )
            {
                this._List.Add( range );
                return;
            }

            // Because End is exclusive, a new range whose End equals an existing Begin is found
            // inside that range and merged. A new range whose Begin equals an existing End misses,
            // and it is kept as a separate neighbour.
            int bi; var begin = Find( range.Begin, out bi );
            int ei; var end = Find( range.End, out ei );
            if( begin )
            {
                if( end )
                {
                    // Both ends fall inside existing ranges. Example: with [1,3),[5,7),[9,11),
                    // adding [2,6) gives bi=0 and ei=1. Slot 0 becomes [1,7) and slot 1 is
                    // removed, leaving [1,7),[9,11).
                    if( bi == ei )
                    {
                        this._List[ bi ] = this._List[ bi ] | range;
                        return;
                    }

                    this._List[ bi ] = new DateTimeRange( DateTimeRange.GetMin( this._List[ bi ].Begin, range.Begin ), DateTimeRange.GetMax( this._List[ ei ].End, range.End ) );
                    while( ei > bi )
                        this._List.RemoveAt( ei-- );
                    return;
                }

                // Only the start is inside a range. ei is the first range beyond the new end, so
                // slots bi+1 to ei-1 lie wholly inside the new span and are removed, while range
                // bi is stretched to range.End.
                this._List[ bi ] = new DateTimeRange( this._List[ bi ].Begin, range.End );
                while( --ei > bi )
                    this._List.RemoveAt( ei );
                return;
            }

            // Only the end is inside range ei. Every range from bi up to ei-1 starts after
            // range.Begin and ends before range.End, so those ranges are absorbed.
            if( end )
            {
                if( bi == ei )
                {
                    this._List[ bi ] = new DateTimeRange( range.Begin, this._List[ bi ].End );
                    return;
                }

                this._List[ bi ] = new DateTimeRange( range.Begin, this._List[ ei ].End );
                while( ei > bi )
                    this._List.RemoveAt( ei-- );
                return;
            }

            // Neither end is inside a range. Equal insertion points mean no stored range lies
            // between them, so the new range is inserted. Otherwise it replaces the first range it
            // covers, and the rest up to ei-1 are removed.
            if( bi == ei )
            {
                this._List.Insert( bi, range );
                return;
            }

            this._List[ bi ] = range;
            while( --ei > bi )
                this._List.RemoveAt( ei );
        }

        public void AddRanges( IEnumerable<DateTimeRange> ranges ) { foreach( var range in ranges ) Add( range ); }

        public bool Contains( DateTime dateTime )
        {
            if( this._List.Count == 0 ) return false;
            if( this._List.Count == 1 ) return this._List[ 0 ].Contains( dateTime );

            return this.Find( dateTime, out _ );
        }

        public IEnumerator<DateTimeRange> GetEnumerator() { return this._List.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this._List.GetEnumerator(); }

        /// <summary>
        /// Two nulls are equal and one null is not. Otherwise the counts must match, and so must
        /// the Begin and End of each range at the same position.
        /// </summary>
        public static bool Equals( DateTimeRangeArray ranges1, DateTimeRangeArray ranges2 )
        {
            if( ranges1 == null ) return ranges2 == null;
            if( ranges2 == null ) return false;
            if( ranges1.Count != ranges2.Count ) return false;
            for( int i = 0; i < ranges1.Count; ++i )
                if( !DateTimeRange.Equals( ranges1._List[ i ], ranges2._List[ i ] ) )
                    return false;
            return true;
        }

        /// <summary>
        /// When one side is empty, a copy of the other is returned, so the result shares no state
        /// with an operand.
        /// </summary>
        public static DateTimeRangeArray operator |( DateTimeRangeArray ranges1, DateTimeRangeArray ranges2 )
        {
            if( ranges1.Count == 0 ) return new DateTimeRangeArray( ranges2 );
            if( ranges2.Count == 0 ) return new DateTimeRangeArray( ranges1 );
            // Copies ranges1 and merges each range of ranges2 into the copy through Add.
            var result = new DateTimeRangeArray( ranges1 );
            result.AddRanges( ranges2 );
            return result;
        }

        public static DateTimeRangeArray operator &( DateTimeRangeArray ranges1, DateTimeRangeArray ranges2 )
        {
            var result = new DateTimeRangeArray();
            if( ranges1.Count > 0 && ranges2.Count > 0 )
            {
                // j restarts at 0 whenever i advances, so each range of ranges1 is checked against
                // ranges2 from the start. Ranges of ranges2 that lie wholly before item1 are
                // skipped. A range that reaches past item1 is looked at again for the next item1.
                int i = 0, j = 0;
                while( i < ranges1.Count && j < ranges2.Count )
                {
                    var item1 = ranges1._List[ i ];
                    var item2 = ranges2._List[ j ];
                    if( item2.End <= item1.Begin )
                    {
                        j++;
                    }
                    else if( item2.Begin >= item1.End )
                    {
                        i++; j = 0;
                    }
                    else
                    {
                        // This branch is reached only when item1 and item2 overlap, which is what
                        // the range & operator requires. Add merges the resulting pieces into
                        // order.
                        result.Add( item1 & item2 );
                        if( item2.End > item1.End ) { i++; j = 0; }
                        else j++;
                    }
                }
            }
            return result;
        }
    }
}
