using System.IO;
using System.Linq;
using Syteto.SqlScriptor.DataModel;
using Syteto.SqlScriptor.Utility;
using Xunit;

namespace Syteto.SqlScriptor.Tests
{
	public class ScriptTests
	{
		[Fact]
		public void GoSplitsPartsWithTheirStartLines()
		{
			var parts = ScriptGoPart.BreakScriptToGOParts("CREATE TABLE A (X int)\nGO\nSELECT 1\ngo\n");
			Assert.Equal(new[] { "CREATE TABLE A (X int)", "SELECT 1" }, parts.Select(p => p.StrSQL));
			Assert.Equal(new[] { 0, 2 }, parts.Select(p => p.StartLineNumber));
		}
	}
}
