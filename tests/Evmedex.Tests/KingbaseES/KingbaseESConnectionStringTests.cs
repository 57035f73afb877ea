using System.Text;
using Evmedex.Data;
using Evmedex.Security;

namespace Evmedex.Tests.KingbaseES;

/// <summary>
/// The connection-string parts: the port goes after the host only when it is not KingbaseES's
/// default, and the required parts must be there.
/// </summary>
[Collection("SecurityContext")]
public class KingbaseESConnectionStringTests
{
	[Fact]
	public void PortIsWrittenAfterTheHostUnlessItIsTheDefault()
	{
		SecurityContext.RegisterAlgorithm(new CallerAlgorithm());
		var builder = KingbaseESServer.Provider.ConnectionStringBuilder;
		string Build(int port) => builder.Build(builder.Build(b => b.SetHost("db").SetPort(port).SetDatabase("test").SetUser("system").SetPassword("secret")));

		Assert.Equal("host=db;database=test;user id=system;password=secret", Build(54321));
		Assert.Equal("host=db,54322;database=test;user id=system;password=secret", Build(54322));
		// Keys are read in any case, and the host keeps the port written after it.
		Assert.Equal("host=db,54322;database=test;user id=system;password=secret",
			builder.Build(builder.Parse("HOST=db,54322;Database=test;User ID=system;Password=secret")));
		// Host, database, user and password are required.
		Assert.Throws<InvalidOperationException>(() => builder.Build(builder.Build(b => b.SetHost("db").SetUser("system").SetPassword("secret"))));
	}
}
