/*
 * Represents a zero-based page request and parses it from compact text such as "2@50". TryParse
 * matches an optional page index and an optional page size, separated by "@", "|" or "-", and
 * fills gaps with index 0 and size 20. It rejects a size of zero and digit runs too large for int.
 * StartRow and EndRow turn index and size into one-based inclusive row bounds. The generic
 * subclass adds an options value on top of the same paging fields.
 */
using System.Text.RegularExpressions;

namespace Evmedex
{
    /// <summary>
    /// 分页请求
    /// </summary>
    public class PagingRequest
    {
        /// <summary>使用具有页码及每页行数的 <see cref="PagingRequest" /> 的新实例初始化 <see cref="PagingRequest" /> 类。</summary>
        /// <param name="pageIndex">当前页索引(从0开始)。</param>
        /// <param name="pageSize">每页行数。</param>
        protected PagingRequest(int pageIndex, int pageSize)
        {
            // No range check is made: values are stored as given and StartRow/EndRow compute from
            // them directly. Index 2 with size 20 gives rows 41 to 60.
            PageIndex = pageIndex;
            PageSize = pageSize;
        }

        /// <summary>每页行数。</summary>
        /// <value>每页行数。</value>
        public int PageSize { get; }

        /// <summary>当前页码(从0开始)。</summary>
        /// <value>当前页码。</value>
        public int PageIndex { get; }

        /// <summary>获取当前页的起始行号(从1开始)，不一定实际存在。</summary>
        /// <value>获取当前页的起始行号。</value>
        public int StartRow => PageIndex * PageSize + 1;

        /// <summary>获取当前页的结束行号(从1开始)，不一定实际存在。</summary>
        /// <value>获取当前页的结束行号。</value>
        public int EndRow => PageIndex * PageSize + PageSize;

        /// <summary>使用具有页码及每页行数的实例创建一个用 <see cref="PagingRequest" /> 对象。</summary>
        /// <param name="pageIndex">当前页索引(从0开始)。</param>
        /// <param name="pageSize">每页行数。</param>
        /// <returns>使用具有页码及每页行数的实例化的 <see cref="PagingRequest" />。</returns>
        public static PagingRequest From(int pageIndex, int pageSize)
        {
            return new PagingRequest(pageIndex, pageSize);
        }

        /// <summary>尝试从请求分页参数的一个字符串分析出实际的码分页参数。</summary>
        /// <param name="segs">请求分页参数的一个字符串。</param>
        /// <param name="request">分析后的分页请求对象。</param>
        /// <returns>如果分析成功，返回<see langword="true"/>，否则返回<see langword="false"/>。</returns>
        public static bool TryParse(string segs, out PagingRequest request)
        {
            if (string.IsNullOrEmpty(segs))
            {
                // Null or empty text is not an error; it yields the first page of 20 rows.
                request = new PagingRequest(0, 20);
                return true;
            }
            // The pattern is anchored at both ends, so spaces or other extra characters make the
            // match fail. For example, "3" gives index 3 size 20, "@10" gives index 0 size 10,
            // "3-10" gives index 3 size 10, and "-5" reads the dash as a separator (size 5), not a
            // sign.
            Match match = _Regex.Match(segs);
            if (match.Success)
            {
                int pageIndex = 0;
                int pageSize = 20;
                if (match.Groups[1].Success)
                {
                    // Digit runs larger than int.MaxValue are rejected.
                    if (!int.TryParse(match.Groups[1].Value, out pageIndex))
                    {
                        request = null;
                        return false;
                    }
                }
                if (match.Groups[2].Success)
                {
                    if (!int.TryParse(match.Groups[2].Value, out pageSize))
                    {
                        request = null;
                        return false;
                    }
                }
                // The pattern allows no minus sign, so this check only rejects a size of zero:
                // "3@0" fails instead of producing an empty page.
                if (pageSize > 0)
                {
                    request = new PagingRequest(pageIndex, pageSize);
                    return true;
                }
            }
            // Reached when the text does not match the pattern, or when the parsed size is zero.
            request = null;
            return false;
        }

        /// <summary>
        /// Held in a static field, so the pattern is built and compiled once and reused by every
        /// TryParse call.
        /// </summary>
        private static readonly Regex _Regex = new Regex("^(\\d+)?(?:(?:@|\\||-)(\\d+))?$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    }

    /// <summary>
    /// 分页请求
    /// </summary>
    public sealed class PagingRequest<T>: PagingRequest
    {

        /// <summary>使用具有页码及每页行数的 <see cref="PagingRequest" /> 的新实例初始化 <see cref="PagingRequest{T}" /> 类。</summary>
        /// <param name="pageIndex">当前页索引(从0开始)。</param>
        /// <param name="pageSize">每页行数。</param>
        /// <param name="options">请求的附加选项。</param>
        private PagingRequest(int pageIndex, int pageSize, T options)
            :base(pageIndex, pageSize)
        {
            // Stores the options as given; the paging values are handled by the base constructor.
            Options = options;
        }

        /// <summary>请求的附加选项。</summary>
        /// <value>请求的附加选项。</value>
        public T Options { get; }
    }
}
