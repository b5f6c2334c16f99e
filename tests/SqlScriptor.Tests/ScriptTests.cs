/*
 * Tests script parsing and file handling: splitting on GO lines, the USE check, keyword
 * extraction, content hashing and the embedded setup scripts. File-based tests write their text
 * into one temporary file per test instance through ScriptFile, and Dispose deletes that file.
 */
using System;
using System.IO;
using System.Linq;
using Syteto.SqlScriptor.DataModel;
using Syteto.SqlScriptor.Utility;
using Xunit;

namespace Syteto.SqlScriptor.Tests
{
	public class ScriptTests : IDisposable
	{
		private readonly string fileName = Path.GetTempFileName();

		public void Dispose()
		{
			File.Delete(fileName);
		}

		private SQLScriptFile ScriptFile(string content)
		{
			File.WriteAllText(fileName, content);
			return new SQLScriptFile(fileName);
		}

		[Fact]
		public void GoSplitsPartsWithTheirStartLines()
		{
			var parts = ScriptGoPart.BreakScriptToGOParts("CREATE TABLE A (X int)\nGO\nSELECT 1\ngo\n");
			// The GO lines are dropped, and either letter case separates parts.
			Assert.Equal(new[] { "CREATE TABLE A (X int)", "SELECT 1" }, parts.Select(p => p.StrSQL));
			Assert.Equal(new[] { 0, 2 }, parts.Select(p => p.StartLineNumber));
		}

		[Fact]
		public void GoSplitsOutsideBlockCommentsEvenAfterAnApostropheInALineComment()
		{
			// A GO inside a block comment does not split, so one part remains.
			Assert.Single(ScriptGoPart.BreakScriptToGOParts("SELECT 1\r\n/*\r\nGO\r\n*/\r\nSELECT 2"));
			var parts = ScriptGoPart.BreakScriptToGOParts("-- Customer's e-mail column\r\nALTER TABLE dbo.Customers ADD Email2 nvarchar(100)\r\nGO\r\n"
				+ "CREATE PROCEDURE dbo.ListCustomers AS SELECT * FROM dbo.Customers\r\nGO\r\n");
			Assert.Equal(new[] { 0, 3 }, parts.Select(p => p.StartLineNumber));
		}

		[Fact]
		public void UseStatementIsReportedOutsideCommentsAndQuotes()
		{
			Assert.NotNull(ScriptFile("SELECT 1\r\nUSE master\r\n").CheckForFatalErrors());
			// Neither the commented USE nor the quoted one counts.
			Assert.Null(ScriptFile("/* USE master\r\n*/ SELECT 'x\r\nuse master\r\n'").CheckForFatalErrors());
		}

		[Fact]
		public void KeywordsNameTheCreatedAlteredAndDroppedObjects()
		{
			var file = ScriptFile("CREATE TABLE [dbo].[Users] (Id int)\r\nALTER TABLE dbo.Orders ADD X int\r\nDROP VIEW [Old]\r\n");
			// Names come out lowercased, comma-joined, in script order and without brackets.
			Assert.Equal("users,dbo.orders,old", file.GetKeywords());
		}

		[Fact]
		public void HashFollowsTheFileContent()
		{
			var file = ScriptFile("SELECT 1");
			string first = file.FileHash;
			File.WriteAllText(fileName, "SELECT 2");
			// The hash reflects the new content only after the reload; the last line shows that
			// equal content gives an equal hash.
			file.ReloadFileContent();
			Assert.NotEqual(first, file.FileHash);
			Assert.Equal(first, ScriptFile("SELECT 1").FileHash);
		}

		[Theory]
		[InlineData("Syteto.SqlScriptor.Resources.CreateDBModuleVersionTable.sql", "CREATE TABLE [dbo].[DBModuleVersion]")]
		[InlineData("Syteto.SqlScriptor.Resources.CreateDBModuleStoredProcedures.sql", "CREATE PROCEDURE [dbo].[GetDBModuleVersion]")]
		public void DatabaseScriptsAreEmbeddedAndRunInOneTransaction(string resourceID, string start)
		{
			string script = EmbeddedResourceUtility.GetEmbeddedResourceText(resourceID);
			var parts = ScriptGoPart.BreakScriptToGOParts(script);
			// Each script must be a single GO part that begins with its expected statement.
			Assert.StartsWith(start, Assert.Single(parts).StrSQL);
			// Database.ExecuteScript drops the transaction for a script naming either word.
			Assert.DoesNotContain("commit", script.ToLowerInvariant());
			Assert.DoesNotContain("rollback", script.ToLowerInvariant());
		}
	}
}
