using System.Security.Cryptography;
using System.Text;
using Evmedex.Security;

namespace Evmedex.Tests;

/// <summary>
/// The caller's security algorithm that the tests register: SHA-256 of user and password for a
/// hash, and a XOR with the user's name for a cipher.
/// </summary>
public sealed class CallerAlgorithm : ISecurityAlgorithm
{
    public byte[] HashPassword(string userName, string password) => SHA256.HashData(Encoding.UTF8.GetBytes(userName + ":" + password));

    public byte[] EncryptPassword(string userName, string password) => Xor(userName, Encoding.UTF8.GetBytes(password));

    public string DecryptPassword(string userName, byte[] cipherPassword) => Encoding.UTF8.GetString(Xor(userName, cipherPassword));

    private static byte[] Xor(string userName, byte[] data)
    {
        var key = Encoding.UTF8.GetBytes(userName);
        return data.Select((b, i) => (byte)(b ^ key[i % key.Length])).ToArray();
    }
}

/// <summary>
/// SecurityContext holds one algorithm for the whole process, so the test classes that register
/// one (or none) run in this collection, apart from the others.
/// </summary>
[CollectionDefinition("SecurityContext", DisableParallelization = true)]
public sealed class SecurityContextCollection { }
