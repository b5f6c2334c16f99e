using System.Data.SqlClient;
using System.Runtime.Serialization;
using Syteto.SqlScriptor.UI;
using Xunit;

namespace Syteto.SqlScriptor.Tests
{
	public class LoginTests
	{
		[Fact]
		public void ConnectionStringKeepsEachFieldWhole()
		{
			// The constructor reads App's preferences, which need WPF; the string needs only the fields.
			var login = (Login_)FormatterServices.GetUninitializedObject(typeof(Login_));
			login.DatabaseServerName = "db01";
			login.DatabaseName = "Shop";
			login.DatabaseLogin = "app";
			login.DatabasePassword = "Pa;ss='x";
			var connection = new SqlConnectionStringBuilder(login.SqlConnectionString);
			Assert.Equal("Shop", connection.InitialCatalog);
			Assert.Equal("Pa;ss='x", connection.Password);
		}
	}
}
