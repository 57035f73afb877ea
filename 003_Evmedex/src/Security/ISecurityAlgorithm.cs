/*
 * Declares per-user password hashing and reversible password encryption, each keyed by user name.
 */
namespace Evmedex.Security;

public interface ISecurityAlgorithm
{
    byte[] HashPassword(string userName, string password);
    byte[] EncryptPassword(string userName, string password);
    string DecryptPassword(string userName, byte[] cipherPassword);
}
