/*
 * Describes one page of rows by a zero-based page index and a page size, and derives the row
 * bounds a query needs. TryParse reads short text such as "3@50" into a request, with page 0 and
 * size 20 as defaults. The generic subclass adds a caller-supplied options value; its constructor
 * is internal, so code outside this assembly obtains one through From<T>.
 */
using System.Text.RegularExpressions;

namespace Evmedex
{
    public class PagingRequest
    {
        protected PagingRequest(int pageIndex, int pageSize)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
        }

        public int PageSize { get; }
        public int PageIndex { get; }
        /// <summary>
        /// StartRow is one-based and EndRow is inclusive, while Offset is the zero-based count of
        /// rows to skip. For example, page 2 of size 20 gives Offset 40, StartRow 41 and EndRow 60.
        /// </summary>
        public int StartRow => PageIndex * PageSize + 1;
        public int Offset => PageIndex * PageSize;
        public int EndRow => PageIndex * PageSize + PageSize;

        public static PagingRequest From(int pageIndex, System.Int32 pageSize)
        {
            return new PagingRequest(pageIndex, pageSize);
        }

        public static PagingRequest<T> From<T>(int pageIndex, System.Int32 pageSize, T options)
        {
            return new PagingRequest<T>(pageIndex, pageSize, options);
        }

        /// <summary>
        /// An optional page index, then optionally '@', '|' or '-' followed by a page size. So "3"
        /// is page 3 of 20, "-50" is page 0 of 50 and "3@50" is page 3 of 50.
        /// </summary>
        private static readonly Regex _Regex = new Regex(@"^(\d+)?(?:(?:@|\||-)(\d+))?$", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);

        public static bool TryParse(string segs, out PagingRequest request)
        {
            if (string.IsNullOrEmpty(segs))
            {
                request = new PagingRequest(0, 20);
                return true;
            }

            var match = _Regex.Match(segs);

            if (match.Success)
            {
                var p = 0;
                var c = 20;

                if (match.Groups[1].Success)
                {
                    // Digits beyond int range are rejected, since the pattern does not limit
                    // their length.
                    if (!int.TryParse(match.Groups[1].Value, out p))
                    {
                        request = null;
                        return false;
                    }
                }

                if (match.Groups[2].Success)
                {
                    if (!int.TryParse(match.Groups[2].Value, out c))
                    {
                        request = null;
                        return false;
                    }
                }

                // A size of 0, as in "1@0", is rejected.
                if (c > 0)
                {
                    request = new PagingRequest(p, c);
                    return true;
                }
            }

            request = null;
            return false;
        }
    }

    public sealed class PagingRequest<T> : PagingRequest
    {
        internal PagingRequest(int pageIndex, int pageSize, T options) : base(pageIndex, pageSize)
        {
            Options = options;
        }

        public T Options { get; }
    }
}
