/*
 * Holds one process-wide password algorithm and converts strings to and from a path-safe text form
 * built on a 64-character alphabet. RegisterAlgorithm stores the algorithm together with a flag,
 * and the three password methods throw InvalidOperationException until a non-null algorithm has
 * been registered. HashPassword returns standard Base64, while EncryptPassword output and
 * DecryptPassword input use the safe form, so a cipher string for DecryptPassword comes from
 * EncryptPassword.
 */
using System.Text;

namespace Evmedex.Security;

/// <summary>
/// 安全上下文类。
/// </summary>
public static partial class SecurityContext
{
    /// <summary>
    /// The index of each character is its 6-bit value: '-' is 0, the digits 1 to 10, 'A' to 'Z' 11
    /// to 36, '_' 37 and 'a' to 'z' 38 to 63.
    /// </summary>
    static readonly char[] _MapTable = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz".ToArray();

    static ISecurityAlgorithm? _Algorithm = null;
    static bool _AlgorithmRegistered = false;
    /// <summary>
    /// 注册一个安全算法。
    /// </summary>
    /// <param name="algorithm">用于加密密码的指定的安全算法。</param>
    public static void RegisterAlgorithm(ISecurityAlgorithm algorithm)
    {
        SecurityContext._Algorithm = algorithm;
        // Passing null clears the registration, so later password calls throw again.
        _AlgorithmRegistered = (SecurityContext._Algorithm != null);
    }

    /// <summary>
    /// 将一个字节数组编码为全路径安全的字符串。
    /// </summary>
    /// <param name="inArray">要编码的字节数组。</param>
    /// <returns>返回一个此实例的等效路径安全字符令牌。</returns>
    private static string ToSafeBase64String(byte[] inArray)
    {
        return ToSafeBase64String(inArray, 0, inArray.Length);
    }
    private static unsafe void FindIndexOf(char* chars, byte* buf, int index, int i)
    {
        // Inverts _MapTable for the character at chars[index + i] and stores its value in buf[i];
        // for example 'C' gives 2 + 11 = 13. Neither pointer is bounds-checked, and any character
        // outside the alphabet throws.
        char c = chars[index + i];
        if (c == '-') { buf[i] = 0; return; }
        if (c >= '0' && c <= '9') { buf[i] = (byte)(c - '0' + 1); return; }
        if (c >= 'A' && c <= 'Z') { buf[i] = (byte)(c - 'A' + 11); return; }
        if (c == '_') { buf[i] = 37; return; }
        if (c >= 'a' && c <= 'z') { buf[i] = (byte)(c - 'a' + 38); return; }
        throw new InvalidOperationException($"无效的字符：{c}");
    }
    /// <summary>
    /// 将路径字符串中的安全路径分割掉。
    /// </summary>
    /// <param name="path">路径字符串。</param>
    /// <returns>返回其中的软路径段。</returns>
    public static string ToSoftPath(string path)
    {
        // Encodes the UTF-8 bytes of the path, so non-ASCII characters survive the round trip
        // through FromSoftPath.
        return ToSafeBase64String(Encoding.UTF8.GetBytes(path));
    }
    /// <summary>
    /// 获取软路径的字符串。
    /// </summary>
    /// <param name="softPath">指定的软路径字符串。</param>
    /// <returns>返回路径字符串中的安全路径部分。</returns>
    public static string FromSoftPath(string softPath)
    {
        return Encoding.UTF8.GetString(FromSafeBase64String(softPath.ToCharArray()));
    }

    /// <summary>
    /// 哈希加密指定用户的密码串。
    /// </summary>
    /// <param name="userName">密码对应的用户名。</param>
    /// <param name="password">要加密的密码。</param>
    /// <returns>加密算法返回的 Base64 编码串。</returns>
    public static string HashPassword(string userName, string password)
    {
        if (!_AlgorithmRegistered) throw new InvalidOperationException("未注册安全算法");
        byte[] buf = _Algorithm!.HashPassword(userName, password);
        return Convert.ToBase64String(buf);
    }
    /// <summary>
    /// 对指定用户的密码串进行加密。
    /// </summary>
    /// <param name="userName">密码对应的用户名。</param>
    /// <param name="password">要加密的密码。</param>
    /// <returns>加密算法返回的 Base64 编码串。</returns>
    public static string EncryptPassword(string userName, string password)
    {
        if (!_AlgorithmRegistered) throw new InvalidOperationException("未注册安全算法");
        byte[] buf = _Algorithm!.EncryptPassword(userName, password);
        return ToSafeBase64String(buf);
    }
    /// <summary>
    /// 对指定用户的密码密文进行解密。
    /// </summary>
    /// <param name="userName">密码对应的用户名。</param>
    /// <param name="cipherPassword">密码密文。</param>
    /// <returns>解密该密码的明文串。</returns>
    public static string DecryptPassword(string userName, string cipherPassword)
    {
        if (!_AlgorithmRegistered) throw new InvalidOperationException("未注册安全算法");
        byte[] buf = FromSafeBase64String(cipherPassword.ToCharArray());
        return _Algorithm!.DecryptPassword(userName, buf);
    }
}
