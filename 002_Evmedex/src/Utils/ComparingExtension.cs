/*
 * Orders two collections as multisets: first by element count, then by their sorted elements
 * compared pair by pair. The second overload maps elements through a converter first, so only the
 * derived values are sorted and compared.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Utils
{
    /// <summary>
    /// 对实现IComparable的泛型集合排序、比较的实用工具
    /// </summary>
    public static class ComparingExtension
    {
        /// <summary>比较两个同类集合</summary>
        /// <typeparam name="T">指定的类型</typeparam>
        /// <param name="src">基础集合</param>
        /// <param name="dest">比较集合</param>
        /// <returns>
        /// <para>-1: 基础集合小于比较集合</para>
        /// <para>0: 基础集合等于比较集合</para>
        /// <para>1: 基础集合大于比较集合</para></returns>
        public static int Compare<T>(this IEnumerable<T> src, IEnumerable<T> dest) where T : System.IComparable<T>
        {
            // Count decides first: a longer collection is greater whatever its content. Each
            // sequence is enumerated again by the sorts below.
            int result = src.Count().CompareTo(dest.Count());
            if (result == 0)//数量相同
            {
                List<T> srclist = src.OrderBy(t => t).ToList();
                List<T> destlist = dest.OrderBy(t => t).ToList();
                for (int i = 0; i < srclist.Count; i++)
                {
                    // Sorting removes order, so {3,1} and {1,3} compare equal, while {1,4} against
                    // {1,3} is decided at the second pair. The result is the raw CompareTo value
                    // of the first differing pair.
                    result = srclist[i].CompareTo(destlist[i]);
                    if (result != 0) return result;
                }
            }
            return result;
        }

        /// <summary>比较两个同类集合的元素是否相同，无关顺序</summary>
        /// <typeparam name="T">集合的元素类型</typeparam>
        /// <typeparam name="E">比较的值类型</typeparam>
        /// <param name="src">基础集合</param>
        /// <param name="dest">比较集合</param>
        /// <param name="converting">集合元素获取需要比较的值的处理方法</param>
        /// <returns>比较结果</returns>
        public static int Compare<T, E>(this IEnumerable<T> src, IEnumerable<T> dest, System.Func<T, E> converting) where E : System.IComparable<E>
        {
            int result = src.Count().CompareTo(dest.Count());
            if (result == 0)//数量相同
            {
                // Both sides use the same converter, and the converted values, not the elements,
                // are sorted and compared.
                List<E> srclist = src.Select(t => converting.Invoke(t)).OrderBy(t => t).ToList();
                List<E> destlist = dest.Select(t => converting.Invoke(t)).OrderBy(t => t).ToList();
                for (int i = 0; i < srclist.Count; i++)
                {
                    result = srclist[i].CompareTo(destlist[i]);
                    if (result != 0) return result;
                }
            }
            return result;
        }
    }
}
