/*
 * Checks that password hashing, encryption and decryption on the static SecurityContext go through
 * the algorithm given to RegisterAlgorithm, and that they throw InvalidOperationException when
 * none is set. It also checks soft paths, which encode any string with only path-safe characters
 * in lengths that are multiples of four and decode back exactly. The registration is shared static
 * state, so the class runs in the SecurityContext collection with the other tests that register an
 * algorithm.
 */
using System.Security.Cryptography;
using System.Text;
using Evmedex.Security;

namespace Evmedex.Tests.Core;

[Collection("SecurityContext")]
public class SecurityContextTests
{
    [Fact]
    public void RegisteredAlgorithm_HashesEncryptsAndDecrypts()
    {
        SecurityContext.RegisterAlgorithm(new CallerAlgorithm());

        var hash = SecurityContext.HashPassword("ann", "s3cret");
        // The expected value is base64 of SHA-256 over the UTF-8 bytes of ann:s3cret.
        Assert.Equal(Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes("ann:s3cret"))), hash);

        var cipher = SecurityContext.EncryptPassword("ann", "s3cret/+=");
        // The password holds /, + and =, so the pattern shows the cipher text avoids the standard
        // base64 symbols and padding.
        Assert.Matches("^[-0-9A-Za-z_~]+$", cipher);
        Assert.Equal("s3cret/+=", SecurityContext.DecryptPassword("ann", cipher));
    }

    [Fact]
    public void WithoutAnAlgorithm_EveryPasswordCallThrows()
    {
        // Clearing the algorithm changes shared state, so the finally block registers one again
        // for the tests that follow.
        SecurityContext.RegisterAlgorithm(null!);
        try
        {
            Assert.Throws<InvalidOperationException>(() => SecurityContext.HashPassword("u", "p"));
            Assert.Throws<InvalidOperationException>(() => SecurityContext.EncryptPassword("u", "p"));
            Assert.Throws<InvalidOperationException>(() => SecurityContext.DecryptPassword("u", "AB"));
        }
        finally
        {
            SecurityContext.RegisterAlgorithm(new CallerAlgorithm());
        }
    }

    [Theory]
    [InlineData("")]
    [InlineData("a")]
    [InlineData("ab")]
    [InlineData("abc")]
    [InlineData("c:/dir/文件 (1).txt")]
    public void SoftPath_UsesOnlyPathSafeCharsAndRoundTrips(string path)
    {
        var soft = SecurityContext.ToSoftPath(path);

        Assert.Matches("^[-0-9A-Za-z_~]*$", soft);
        // Lengths stay multiples of four even for the one- and two-character inputs.
        Assert.Equal(0, soft.Length % 4);
        Assert.Equal(path, SecurityContext.FromSoftPath(soft));
    }

    [Fact]
    public void FromSoftPath_RejectsStandardBase64Chars()
    {
        // + and / are outside the soft alphabet, so text holding them is refused.
        Assert.Throws<InvalidOperationException>(() => SecurityContext.FromSoftPath("ab+/"));
    }
}
