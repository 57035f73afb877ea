using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Evmedex.Security;

namespace Evmedex.Utils
{
    /// <summary>
    /// Xml 操作功能扩展方法。
    /// </summary>
    public static class XmlExtension
    {
        /// <summary>
        /// 返回Xml文档中与指定元素名称匹配的第一个元素。
        /// </summary>
        /// <param name="element">本元素。</param>
        /// <param name="elementName">要获取的元素名称。</param>
        /// <returns>返回与指定元素名称匹配的第一个元素。</returns>
        public static XElement ElementWithoutNamespace(this XElement element, string elementName)
        {
            // The name is looked up in this element's own namespace. A child in another namespace,
            // or in none while the parent has one, is not found.
            return element.Element(element.Name.Namespace + elementName);
        }

        /// <summary>
        /// 获取Xml文档中与指定元素名称匹配的所有元素。
        /// </summary>
        /// <param name="element">本元素。</param>
        /// <param name="elementName">要获取的元素名称。</param>
        /// <returns>返回与指定元素名称匹配的所有元素的集合。</returns>
        public static IEnumerable<XElement> ElementsWithoutNamespace(this XElement element, string elementName)
        {
            // Follows the same namespace rule as ElementWithoutNamespace.
            return element.Elements(element.Name.Namespace + elementName);
        }



        /// <summary>
        /// 使用指定的属性名，从元素中读取其值。
        /// </summary>
        /// <param name="element">本元素。</param>
        /// <param name="attributeName">要搜索的属性名称。</param>
        /// <returns>指定的属性值，如果指定的属性存在于当前元素上。</returns>
        public static string ReadAttribute(this XElement element, string attributeName)
        {
            // The name carries no namespace, so namespaced attributes are not matched. A missing
            // attribute gives null, while an empty one gives "".
            XAttribute attribute = element.Attribute(attributeName);
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>
        /// 使用指定的属性名，读取hash值。
        /// </summary>
        /// <param name="element">本元素。</param>
        /// <param name="attributeName">要搜索的属性名称。</param>
        /// <param name="key">Hash密钥。</param>
        /// <returns>指定的属性值，如果指定的属性存在于当前元素上。</returns>
        public static string ReadHashedAttribute(this XElement element, string attributeName, string key)
        {
            XAttribute attribute = element.Attribute(attributeName);
            // The attribute text is hashed on reading, with key used as the user name for
            // HashPassword. The raw value is never returned.
            return attribute == null ? null : SecurityContext.HashPassword(key, attribute.Value);
        }

        /// <summary>
        /// 使用指定的属性名，解密其值。
        /// </summary>
        /// <param name="element">本元素。</param>
        /// <param name="attributeName">要搜索的属性名称。</param>
        /// <param name="key">解密密钥。</param>
        /// <returns>指定的属性值，如果指定的属性存在于当前元素上。</returns>
        public static string ReadCipherAttribute(this XElement element, string attributeName, string key)
        {
            XAttribute attribute = element.Attribute(attributeName);
            // key is the user name the value was encrypted under in BuildCipherAttributeOf. Letter
            // case does not matter, but a different name does not restore the original. Malformed
            // text throws rather than returning null.
            return attribute == null ? null : SecurityContext.DecryptPassword(key, attribute.Value);
        }



        /// <summary>
        /// 使用指定的转换方法对指定属性名的值进行转换。
        /// </summary>
        /// <typeparam name="T">目标结果类型。</typeparam>
        /// <param name="element">本元素。</param>
        /// <param name="attributeName">要搜索的属性名称。</param>
        /// <param name="selector">指定的类型转换方法，将 <see cref="System.String"/> 转换为 <typeparamref name="T"/> 的方法。</param>
        /// <returns>转换后的结果。</returns>
        public static T Attribute<T>(this XElement element, string attributeName, Func<string, T> selector)
        {
            XAttribute attribute = element.Attribute(attributeName);
            // selector runs only when the attribute exists, so a missing one gives default(T)
            // without calling it. An empty value still goes to selector.
            return attribute == null ? default(T) : selector(attribute.Value);
        }

        /// <summary>
        /// 使用指定的转换方法对指定属性名的值进行转换。
        /// </summary>
        /// <typeparam name="T">目标结果类型。</typeparam>
        /// <param name="element">本元素。</param>
        /// <param name="attributeName">要搜索的属性名称。</param>
        /// <param name="selector">指定的类型转换方法，将 <see cref="System.String"/> 转换为 <typeparamref name="T"/> 的方法。</param>
        /// <param name="defaultValue">默认值。</param>
        /// <returns>转换后的结果。</returns>
        public static T Attribute<T>(this XElement element, string attributeName, Func<string, T> selector, T defaultValue)
        {
            XAttribute attribute = element.Attribute(attributeName);
            // Same as above, but a missing attribute gives the caller's defaultValue.
            return attribute == null ? defaultValue : selector(attribute.Value);
        }



        /// <summary>
        /// 构建指定属性名称的属性。
        /// </summary>
        /// <param name="value">要构建的值的源。</param>
        /// <param name="attributeName">要构建的属性名称。</param>
        /// <param name="building">构建值的方法。</param>
        /// <returns>只有当值存在或可构建时才完成属性元素构建。</returns>
        public static XAttribute BuildAttributeOf(this string value, string attributeName, Func<string, string> building)
        {
            // Returning null lets callers pass the result straight into an XElement, which skips
            // null content, so a null value adds no attribute.
            return value == null ? null : new XAttribute(attributeName, building(value));
        }

        /// <summary>
        /// 构建指定属性名称的属性。
        /// </summary>
        /// <param name="value">要构建的值的源。</param>
        /// <param name="attributeName">要构建的属性名称。</param>
        /// <param name="selecting">构建值的条件。</param>
        /// <param name="building">构建值的方法。</param>
        /// <returns>只有当值符合条件并可构建时才完成属性元素构建。</returns>
        public static XAttribute BuildAttributeOf(this string value, string attributeName, Func<string, bool> selecting, Func<string, string> building)
        {
            // Unlike the overload above, selecting also receives null values, so it must handle
            // null itself.
            return selecting(value) ? new XAttribute(attributeName, building(value)) : null;
        }

        /// <summary>
        /// 将字符串数组构建为特定的字符串属性。
        /// </summary>
        /// <param name="value">要构建的集合。</param>
        /// <param name="attributeName">属性名称。</param>
        /// <returns>构建后的属性。</returns>
        /// <remarks>属性值将使用空格分隔每一个集合项。</remarks>
        public static XAttribute BuildAttributeOf(this string[] value, string attributeName)
        {
            if (value == null)
            {
                return null;
            }
            // An empty array gives an empty attribute while null gives none, so the two stay
            // distinct.
            if (value.Length == 0)
            {
                return new XAttribute(attributeName, String.Empty);
            }
            if (value.Length == 1)
            {
                return new XAttribute(attributeName, value[0]);
            }
            else
            {
                // Items are joined with single spaces, so an item that contains a space cannot be
                // told apart from two items in the result.
                String output = value[0];
                for (int i = 1; i < value.Length; i++)
                {
                    output += " ";
                    output += value[i];
                }
                return new XAttribute(attributeName, output);
            }
        }

        /// <summary>
        /// 将字符串构建为特定的字符串属性。
        /// </summary>
        /// <param name="value">要构建的字符串。</param>
        /// <param name="attributeName">属性名称。</param>
        /// <returns>构建后的属性。</returns>
        public static XAttribute BuildAttributeOf(this string value, string attributeName)
        {
            return value == null ? null : new XAttribute(attributeName, value);
        }

        /// <summary>
        /// 根据条件将 <see cref="System.Nullable"/> 构建启用元素的属性。
        /// </summary>
        /// <param name="value">要构建的值。</param>
        /// <param name="attribute">构建的属性名称。</param>
        /// <returns>构建完成后的属性，当 <see cref="System.Nullable.HasValue"/> 为 <b>false</b> 时，返回 <b>null</b> 。</returns>
        public static XAttribute BuildAttributeOf(this Int32? value, string attribute)
        {
            // XAttribute writes numeric values through XmlConvert, independent of the current
            // culture.
            return value == null ? null : new XAttribute(attribute, value.Value);
        }

        /// <summary>
        /// 根据条件将 <see cref="System.Nullable{Double}"/> 构建启用元素的属性。
        /// </summary>
        /// <param name="value">要构建的值。</param>
        /// <param name="attribute">构建的属性名称。</param>
        /// <returns>构建完成后的属性，当 <see cref="System.Nullable.HasValue"/> 为 <b>false</b> 时，返回 <b>null</b> 。</returns>
        public static XAttribute BuildAttributeOf(this Double? value, string attribute)
        {
            return value == null ? null : new XAttribute(attribute, value.Value);
        }

        /// <summary>
        /// 使用指定的 <paramref name="key"/> 构建指定的 <paramref name="attribute"/> 为 哈希 特性。
        /// </summary>
        /// <param name="value">Hash的值。</param>
        /// <param name="key">密钥。</param>
        /// <param name="attribute">包含哈希数据的特性名称。</param>
        /// <returns>构建后的特性。</returns>
        public static XAttribute BuildHashAttributeOf(this string value, string key, string attribute)
        {
            // Stores a one-way HMAC of value keyed by key, so the original value cannot be
            // recovered from it.
            return value == null ? null : new XAttribute(attribute, SecurityContext.HashPassword(key, value));
        }

        /// <summary>
        /// 使用指定的 <paramref name="key"/> 构建指定的 <paramref name="attribute"/> 为 密文 特性。
        /// </summary>
        /// <param name="value">要加密的值。</param>
        /// <param name="key">密钥。</param>
        /// <param name="attribute">包含密文数据的特性名称。</param>
        /// <returns>构建后的特性。</returns>
        /// <remarks>使用系统默认的密钥进行加密。</remarks>
        public static XAttribute BuildCipherAttributeOf(this string value, string key, string attribute)
        {
            // This is reversible: ReadCipherAttribute with the same key restores the value. The
            // same key and value always give the same text.
            return value == null ? null : new XAttribute(attribute, SecurityContext.EncryptPassword(key, value));
        }
    }
}
