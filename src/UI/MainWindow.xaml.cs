/*
 * Chooses which page fills panPage from the application's database and module state. Fix-up pages
 * replace the normal page until the database is standardized and the module descriptor is
 * complete. Their events refresh the context and re-run that choice, so the window moves on once
 * each issue is resolved. panDescriptor switches between viewing and editing the descriptor, and
 * handlers are rewired on each switch.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Syteto.SqlScriptor.UI.DatabaseNow;

namespace Syteto.SqlScriptor.UI
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			// Instance is set before InitializeComponent, so it is already available while the
			// XAML loads and ShowMainPage runs.
			Instance = this;
			InitializeComponent();
			ShowMainPage();
		}
		public static MainWindow Instance { get; private set; }
		public MainWindow_ DC { get { return this.DataContext as MainWindow_; } }

		private void Window_Closed(object sender, EventArgs e)
		{
			// Secondary windows are closed through their static Instance before the application
			// shuts down with exit code 0.
			if (DBModulesDetailedListWindow.Instance != null) { DBModulesDetailedListWindow.Instance.Close(); }
			if (BuyLicenseOfferWindow.Instance != null) { BuyLicenseOfferWindow.Instance.Close(); }
			Application.Current.Shutdown(0);
		}

		private void ShowMainPage()
		{
			// A non-empty module path selects the maintenance page; otherwise the database page is
			// chosen. Either page gives way to MakingDatabaseStandardized when the version table
			// or the check procedure is missing. The maintenance page also gives way to the
			// descriptor editor when the descriptor on disk is incomplete.
			var pageType = !String.IsNullOrEmpty(App.DBModulePath) ? typeof(MaintenanceRoutine.Page_MaintenanceRoutine) : typeof(DatabaseNow.Page_DatabaseNow);
			if (pageType == typeof(MaintenanceRoutine.Page_MaintenanceRoutine))
			{
				if (!App.Database.IsModulesVersionTablePresent || !App.Database.IsModuleCheckStoredProcedurePresent) { pageType = typeof(MakingDatabaseStandardized); }
				else if (!App.DBModuleOnDisk.IsDescriptorComplete) { pageType = typeof(UI.DatabaseModuleNow.UpdatingDBMDescriptor); }
			}
			else if (pageType == typeof(DatabaseNow.Page_DatabaseNow))
			{
				if (!App.Database.IsModulesVersionTablePresent || !App.Database.IsModuleCheckStoredProcedurePresent) { pageType = typeof(MakingDatabaseStandardized); }
			}
			// Choosing the page type already shown does nothing, so that page and its state are
			// kept.
			if (this.panPage.Child != null && this.panPage.Child.GetType() == pageType) { return; }
			// The outgoing page's handlers are detached and the page is disposed, but only when it
			// implements IDisposable.
			if (this.panPage.Child is IDisposable) { if (this.panPage.Child is MakingDatabaseStandardized) { ((MakingDatabaseStandardized)panPage.Child).OnIssueFixed -= DatabaseStandardized; }
			else if (this.panPage.Child is UI.DatabaseModuleNow.UpdatingDBMDescriptor) { ((DatabaseModuleNow.UpdatingDBMDescriptor)panPage.Child).OnChangesSaved -= DatabaseModuleDetailsSaved; } (this.panPage.Child as IDisposable).Dispose(); }

			var elem = Activator.CreateInstance(pageType) as UIElement;
			this.panPage.Child = elem;
			// The fix-up pages return early, leaving the descriptor and module list panels
			// untouched.
			if (elem is MakingDatabaseStandardized) { ((MakingDatabaseStandardized)elem).OnIssueFixed += DatabaseStandardized; return; }
			if (elem is UI.DatabaseModuleNow.UpdatingDBMDescriptor) { ((UI.DatabaseModuleNow.UpdatingDBMDescriptor)elem).OnChangesSaved += DatabaseModuleDetailsSaved; return; }
			// With a module loaded the descriptor viewer is shown; otherwise the content overview
			// is placed only when the panel is empty.
			if (App.DBModuleOnDisk != null) { SwitchToViewingDescriptor(); }
			else if (this.panDescriptor.Child == null) { this.panDescriptor.Child = new DatabaseNow.DatabaseContentOverview(); }
			if (elem is MaintenanceRoutine.Page_MaintenanceRoutine)
			{
				this.panAllModulesList.Visibility = System.Windows.Visibility.Visible;
				this.panAllModulesList.Child = new DatabaseNow.DatabaseModulesList();
			}
		}

		/// <summary>
		/// Refreshing first lets ShowMainPage see the updated state and move to the next page.
		/// </summary>
		private void DatabaseStandardized(object sender, EventArgs e) { this.DC.Refresh(); ShowMainPage(); }
		private void DatabaseModuleDetailsSaved(object sender, EventArgs e) { this.DC.Refresh(); ShowMainPage(); }

		#region DBModuleDescriptor

		private void SwitchToViewingDescriptor()
		{
			if (App.DBModuleOnDisk == null) { return; }
			if (this.panDescriptor.Child != null && this.panDescriptor.Child is DatabaseModuleNow.ViewingDBMDescriptor) { return; }
			// Both editor events are detached because SwitchToEditDescriptor wires both to
			// DescriptorChangesSaved.
			if (this.panDescriptor.Child != null && this.panDescriptor.Child is DatabaseModuleNow.UpdatingDBMDescriptor)
			{
				((DatabaseModuleNow.UpdatingDBMDescriptor)this.panDescriptor.Child).OnChangesSaved -= DescriptorChangesSaved;
				((DatabaseModuleNow.UpdatingDBMDescriptor)this.panDescriptor.Child).OnCanceled -= DescriptorChangesSaved;
			}
			var element = new DatabaseModuleNow.ViewingDBMDescriptor();
			element.OnEditClick += this.EditDescriptorClick;
			this.panDescriptor.Child = element;
		}
		private void SwitchToEditDescriptor()
		{
			if (App.DBModuleOnDisk == null) { return; }
			if (this.panDescriptor.Child != null && this.panDescriptor.Child is DatabaseModuleNow.UpdatingDBMDescriptor) { return; }
			if (this.panDescriptor.Child is DatabaseModuleNow.ViewingDBMDescriptor) { ((DatabaseModuleNow.ViewingDBMDescriptor)this.panDescriptor.Child).OnEditClick -= EditDescriptorClick; }
			var element = new DatabaseModuleNow.UpdatingDBMDescriptor();
			element.OnChangesSaved += DescriptorChangesSaved;
			// Cancel and save both route to DescriptorChangesSaved, so either one returns the
			// panel to the viewer.
			element.OnCanceled += this.DescriptorChangesSaved;
			this.panDescriptor.Child = element;
		}
		private void EditDescriptorClick(object sender, EventArgs e) { SwitchToEditDescriptor(); }
		private void DescriptorChangesSaved(object sender, EventArgs e) { SwitchToViewingDescriptor(); }
		#endregion

		#region Interactivity
		private void DBModuleLocationMouseDown(object sender, MouseButtonEventArgs e) { if (!String.IsNullOrEmpty(App.DBModulePath)) { System.Diagnostics.Process.Start(App.DBModulePath); } }
		private void DownloadLink_Click(object sender, RequestNavigateEventArgs e) { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri)); e.Handled = true; }
		/// <summary>
		/// Reuses the open license window if there is one, otherwise creates a new one; either way
		/// it is shown modally.
		/// </summary>
		private void UnlicensedCopyNotification_Click(object sender, MouseButtonEventArgs e)
		{
			if (BuyLicenseOfferWindow.Instance != null) { BuyLicenseOfferWindow.Instance.ShowDialog(); return; }
			var win = new BuyLicenseOfferWindow() { ShowActivated = true };
			win.ShowDialog();
		}

		#endregion

		public void ApplyLicensingChanges()
		{
			// Only the maintenance page has per-item licensing to update; other pages are left
			// alone.
			var page = this.panPage.Child as MaintenanceRoutine.Page_MaintenanceRoutine;
			if (page != null) { page.DC.UpdateItemsLicensing(); }
		}
	}
}
