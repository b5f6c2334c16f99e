/*
 * Exposes session, licence and update state to the main window. It re-announces that state
 * whenever the licence changes or an update check completes, through the static events subscribed
 * in the constructor.
 */
using System;
using System.Windows;
using Syteto.SqlScriptor.Support;

namespace Syteto.SqlScriptor.UI
{
	/// <summary>
	/// What the main window shows of the session, the licence and the update check.
	/// </summary>
	public class MainWindow_ : UIControllerBase
	{
		public MainWindow_()
		{
			License.OnLicenseUpdated += Refreshed;
			CheckUpdate.OnCheckCompleted += Refreshed;
		}

		public string DBServer { get { return App.DBServer; } }
		public string DBName { get { return App.DBName; } }
		public string DBModulePath { get { return App.DBModulePath; } }
		public Visibility UnlicensedCopyNotificationVisibility { get { if (License.IsLicensed) { return Visibility.Collapsed; } return Visibility.Visible; } }
		/// <summary>
		/// Shown only when the check has answered true.
		/// </summary>
		public Visibility NewVersionNotificationVisibility { get { if (CheckUpdate.IsNewerVersionAvaliable != true) { return Visibility.Collapsed; } return Visibility.Visible; } }
		public string DownloadPageURL { get { return CheckUpdate.ProductPageURL; } }

		/// <summary>
		/// DownloadPageURL is not among the re-announced properties.
		/// </summary>
		public void Refresh() { NotifyPropertyChange("DBServer,DBName,DBModulePath,UnlicensedCopyNotificationVisibility,NewVersionNotificationVisibility"); }

		void Refreshed(object sender, EventArgs e) { Refresh(); }
	}
}
