/*
 * Checks that preferences and the licence state persist in a private ApplicationData folder. xUnit
 * builds a new instance per test, so each test gets its own folder, which Dispose removes.
 */
using System;
using System.IO;
using Syteto.SqlScriptor.DataModel;
using Syteto.SqlScriptor.Support;
using Xunit;

namespace Syteto.SqlScriptor.Tests
{
	public class SettingsTests : IDisposable
	{
		private readonly AppDataFolder appData = new AppDataFolder();

		public void Dispose()
		{
			appData.Dispose();
		}

		[Fact]
		public void SavedPreferencesAreReadBack()
		{
			// Confirms the redirect is in effect before anything is saved.
			Assert.Equal(appData.Path, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
			var preferences = new UserPreferences();
			preferences.DBServer.Items.Add("srv2");
			preferences.DBServer.SelectedItem = "srv1";
			preferences.DBName.SelectedItem = "db";
			preferences.CheckForUpdates = true;
			preferences.Save();

			var loaded = new UserPreferences();
			// The selected server is listed first, ahead of the item that was added before it.
			Assert.Equal(new[] { "srv1", "srv2" }, loaded.DBServer.Items);
			Assert.Equal("srv1", loaded.DBServer.SelectedItem);
			Assert.Equal("db", loaded.DBName.SelectedItem);
			Assert.Null(loaded.DBLogin.SelectedItem);
			Assert.True(loaded.CheckForUpdates);
		}

		[Fact]
		public void FreshInstallationIsInTrialAndRefusesAMadeUpKey()
		{
			// As at startup: the preferences make the folder that the licence writes into.
			new UserPreferences();
			new License();
			Assert.False(License.IsLicensed);
			Assert.True(License.IsInTrialPeriod);
			Assert.False(string.IsNullOrEmpty(License.InstallationKey));

			string madeUpKey = Convert.ToBase64String(new byte[256]);
			// A key that was never issued fails validation, installing it throws, and no .lic file
			// may appear anywhere under the folder.
			Assert.False(License.IsTheKeyValid(madeUpKey));
			Assert.Throws<Exception>(() => License.InstallTheKey(madeUpKey));
			Assert.Empty(Directory.GetFiles(appData.Path, "*.lic", SearchOption.AllDirectories));
			Assert.False(License.IsLicensed);
		}
	}
}
