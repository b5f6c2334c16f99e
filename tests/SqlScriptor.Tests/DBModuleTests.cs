/*
 * Checks the descriptor round trip in a fresh empty folder: with no DBModule.xml the module is
 * incomplete, and after UpdateAndSave a separate instance reads the same name and description
 * back.
 */
using System;
using System.IO;
using Syteto.SqlScriptor.DataModel;
using Xunit;

namespace Syteto.SqlScriptor.Tests
{
	public class DBModuleTests
	{
		[Fact]
		public void SavedDescriptorIsReadBackAndComplete()
		{
			using (var folder = new AppDataFolder())
			{
				var module = new DBModule();
				module.LoadFromLocation(folder.Path);
				Assert.False(module.IsDescriptorComplete);

				module.UpdateAndSave("Sales", "Orders and invoices");

				var loaded = new DBModule();
				loaded.LoadFromLocation(folder.Path);
				Assert.True(loaded.IsDescriptorComplete);
				Assert.Equal("Sales", loaded.Name);
				Assert.Equal("Orders and invoices", loaded.Description);
			}
		}
	}
}
