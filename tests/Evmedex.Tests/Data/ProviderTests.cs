/*
 * Checks a connection string builder end to end, and the data provider factory. Passwords are
 * ciphered through SecurityContext using the user name, so the serialized form holds only cipher
 * text, while parsing and building turn it back. Error messages are checked so they carry neither
 * the password nor its cipher.
 */
using System.Text;
using Evmedex.Data;
using Evmedex.Security;

namespace Evmedex.Tests.Data;

/// <summary>
/// Shares an xUnit collection with other tests that touch SecurityContext, so they never run in
/// parallel with this one.
/// </summary>
[Collection("SecurityContext")]
public class ProviderTests
{
    [Fact]
    public void ConnectionString_BuildsParsesAndSerializesWithACipheredPassword()
    {
        // The algorithm is registered on the static SecurityContext before any cipher work.
        SecurityContext.RegisterAlgorithm(new CallerAlgorithm());
        IConnectionStringBuilder builder = new TestConnectionStringBuilder();

        var info = builder.Build(b => b.SetHost("db").SetPort(5433).SetDatabase("shop").SetUser("ann").SetPassword("s3cret"));
        var connectionString = builder.Build(info);
        Assert.Equal("host=db;port=5433;database=shop;user=ann;password=s3cret", connectionString);

        var parsed = builder.Parse(connectionString);
        Assert.Equal(("db", 5433, "shop", "ann", "s3cret"), (parsed.Host(), parsed.Port(), parsed.Database(), parsed.User(), parsed.Password()));
        // A trailing part with no '=' throws, and its message leaves out the password.
        Assert.DoesNotContain("s3cret", Assert.Throws<ArgumentException>(() => builder.Parse(connectionString + ";port")).Message);

        // The serialized form carries the password only as cipher text, which the algorithm turns back.
        var json = builder.Serialize(parsed);
        var cipher = SecurityContext.EncryptPassword("ann", "s3cret");
        Assert.Contains($"\"CipherPassword\":\"{cipher}\"", json);
        Assert.DoesNotContain("s3cret", json);
        Assert.Equal(connectionString, builder.Build(builder.Deserialize(json)));
        // An unknown property fails deserialization without echoing the cipher.
        Assert.DoesNotContain(cipher, Assert.Throws<ArgumentException>(() => builder.Deserialize(json.Replace("}", ",\"Nothing\":1}"))).Message);
        Assert.Equal("******", builder.Expose(parsed, desensitizing: true)["Password"]);
        // A connection string that carries only the cipher password gives the password itself.
        Assert.Equal("s3cret", builder.Parse($"host=db;port=5433;database=shop;user=ann;CipherPassword={cipher}").Password());
    }

    [Fact]
    public void ConnectionString_ReportsMissingAndUnknownParts()
    {
        IConnectionStringBuilder builder = new TestConnectionStringBuilder();

        // Host alone still builds an info, but formatting it throws and lists the missing parts;
        // Port is not among them.
        var missing = Assert.Throws<InvalidOperationException>(() => builder.Build(builder.Build(b => b.SetHost("db"))));
        Assert.EndsWith("Database,User,Password", missing.Message);
        Assert.Throws<ArgumentException>(() => builder.Build(b => b.SetProperty("nothing", "x")));
        // Setting a password with no user fails while the info itself is built.
        Assert.Throws<InvalidOperationException>(() => builder.Build(b => b.SetHost("db").SetPassword("p")));
        Assert.Throws<ArgumentException>(() => builder.Parse("host=db;port"));
        Assert.Throws<ArgumentException>(() => builder.Deserialize("{\"Host\":\"db\",\"Nothing\":1}"));
    }

    [Fact]
    public void ProviderFactory_FindsAnAddedProviderByName()
    {
        var factory = DataProviderFactory.Create(c => c.Add<IDbSQLSessionBuilderProvider, TestProvider>("Test"));

        // The name matches regardless of case.
        var provider = factory.GetRequiredDbProvider("test");
        Assert.Equal(("Test", "test provider"), (provider.Name, provider.Description));
        Assert.IsType<TestConnectionStringBuilder>(provider.ConnectionStringBuilder);
        // A provider added as a database provider is not returned as a local provider.
        Assert.Null(factory.GetLocalProvider("Test"));
        Assert.Null(factory.GetDbProvider("Other"));
        // The optional lookup gives null for an unknown name, while the required one throws and
        // names it.
        var error = Assert.Throws<InvalidOperationException>(() => factory.GetRequiredDbProvider("Other"));
        Assert.Contains("named Other", error.Message);
    }
}
