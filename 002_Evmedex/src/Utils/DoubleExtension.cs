/*
 * Rounding and formatting helpers for double and nullable double. Every rounding step uses
 * MidpointRounding.ToEven, and the nullable formatters map null to either an empty string or the
 * text "-1". ToRoundE3 keeps three significant digits, and ToStringE3 formats that value through
 * decimal.
 */
using System;

namespace Evmedex.Utils {
    /// <summary>double判断为零帮助类</summary>
    public static class DoubleExtension
    {
        /// <summary>如果小于0则置值为0</summary>
        /// <param name="value">double当前值</param>
        /// <returns>double结果值</returns>
        public static double? CheckNegative(this double? value)
        {
            // Null passes through unchanged, and only negatives are clamped: -0.5 gives 0, while
            // 2.5 stays 2.5.
            if(value.HasValue)
            {
                if (value.Value < 0) return 0d;
            }
            return value;
        }
        /// <summary>当前实数，按四舍五入到偶数的原则取近似值。</summary>
        /// <param name="x">要取近似值的实数。</param>
        /// <param name="decimals">返回数的小数点后位数。</param>
        /// <returns><paramref name="x" />舍入后的近似值。</returns>
        public static double ToRoundDN(this double x, int decimals = 1)
        {
            // Midpoints go to the even neighbour: 2.25 to one place gives 2.2, and 2.75 gives 2.8.
            return Math.Round(x, decimals, MidpointRounding.ToEven);
        }


        /// <summary>格式化double为字符串。</summary>
        /// <param name="x">要格式化的实数。</param>
        /// <returns><paramref name="x" />格式化后的值的字符串。</returns>
        public static string ToStringD(this double? x)
        {
            // Uses current-culture formatting, so the decimal separator follows the thread
            // culture.
            return x.HasValue ? x.Value.ToString() : string.Empty;
        }
        /// <summary>格式化double为字符串。</summary>
        /// <param name="x">要格式化的实数。</param>
        /// <returns><paramref name="x" />格式化后的值的字符串。</returns>
        public static string ToStringDX(this double? x)
        {
            return x.HasValue ? x.Value.ToString() : "-1";
        }

        /// <summary>当前实数为按小数点后指定位数表达的含有指定位数的，小数点后按照四舍五入到偶数的原则取近似值的字符串。</summary>
        /// <param name="x">要格式化的实数。</param>
        /// <param name="decimals">返回数的小数点后位数。</param>
        /// <returns>按小数点后指定位数表达的<paramref name="x" />相应的字符串。</returns>
        public static string ToStringDN(this double x, int decimals = 1)
        {
            // Rounds first, then formats with F and the same digit count, so trailing zeros are
            // kept: 2.5 with 2 decimals gives "2.50", using the culture's separator.
            return Math.Round(x, decimals, MidpointRounding.ToEven).ToString(string.Format("F{0}", decimals));
        }

        /// <summary>当前实数为按小数点后指定位数表达的含有指定位数的，小数点后按照四舍五入到偶数的原则取近似值的字符串。</summary>
        /// <param name="x">要格式化的实数。</param>
        /// <param name="decimals">返回数的小数点后位数。</param>
        /// <returns>按小数点后指定位数表达的<paramref name="x" />相应的字符串。</returns>
        public static string ToStringDN(this double? x, int decimals = 1)
        {
            return x.HasValue ? ToStringDN(x.Value, decimals) : string.Empty;
        }

        /// <summary>当前实数为按小数点后指定位数表达的含有指定位数的，小数点后按照四舍五入到偶数的原则取近似值的字符串。</summary>
        /// <param name="x">要格式化的实数。</param>
        /// <param name="decimals">返回数的小数点后位数。</param>
        /// <returns>按小数点后指定位数表达的<paramref name="x" />相应的字符串，为空时返回“-1”。</returns>
        public static string ToStringDNX(this double? x, int decimals = 1)
        {
            return x.HasValue ? ToStringDN(x.Value, decimals) : "-1";
        }

        /// <summary>当前实数小数点后按照四舍五入到偶数的原则取有效位数为3位的近似值。</summary>
        /// <param name="x">要取近似值的实数。</param>
        /// <returns><paramref name="x" />取小数点后有效位数至少到3位，到小数点左边3位数后开始以到小小数点左边3个数后的数字为近似值。</returns>
        public static double ToRoundE3(this double x)
        {
            // Values within 1E-12 of zero return 0. This also avoids Log10 of zero and keeps the
            // decimals count below at most 14, inside Math.Round's limit of 15.
            if ((double)Math.Abs(x) < 1E-12)
            {
                return 0;
            }
            // The decimal exponent of the value: 0 for 5.4321, -2 for 0.012345, 4 for 12345.
            int floorPower10 = (int)Math.Floor(Math.Log10(Math.Abs(x)));
            if (floorPower10 <= 2)
            {
                // At or below the hundreds, rounds to 2 minus the exponent decimals: 5.4321 to 2
                // places gives 5.43, and 0.012345 to 4 places gives 0.0123.
                return Math.Sign(x) * Math.Round(Math.Abs(x), 2 - floorPower10, MidpointRounding.ToEven);
            }
            // Larger values are divided down, rounded to a whole number and scaled back: 12345
            // uses power10 = 100, so 123.45 rounds to 123, giving 12300.
            double power10 = Math.Pow(10, floorPower10 - 2);
            return Math.Sign(x) * Math.Round(Math.Abs(x) / power10) * power10;
        }

        /// <summary>当前实数为小数点后按照四舍五入到偶数的原则取有效位数为3位的近似值的字符串。</summary>
        /// <param name="x">要格式化的实数。</param>
        /// <returns>以小数点后按照四舍五入到偶数的原则取有效位数为3位的近似值表示的<paramref name="x" />相应的字符串。</returns>
        public static string ToStringE3(this double x)
        {
            // Converting to decimal before ToString prints plain digits where double would use
            // exponent form, so 0.0000123 stays "0.0000123". Magnitudes beyond decimal's range
            // throw OverflowException.
            return ((decimal)x.ToRoundE3()).ToString();
        }
    }
}
