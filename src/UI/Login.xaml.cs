using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Syteto.SqlScriptor.Support;

namespace Syteto.SqlScriptor.UI
{
	/// <summary>
	/// Interaction logic for Login.xaml
	/// </summary>
	public partial class Login : Window
	{
		/// <summary>
		/// The open login window; Login_ closes it once the main window is shown.
		/// </summary>
		public static Login Instance { get; private set; }

		public Login()
		{
			Instance = this;
			InitializeComponent();
			if (App.UserPreferences.CheckForUpdates) { CheckUpdate.CheckForVersionUpdate(); }
		}

		public Login_ DC { get { return this.DataContext as Login_; } }

		private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e) { DC.DatabasePassword = txtPassword.Password; }
		private void btLogin_Click(object sender, RoutedEventArgs e) { DC.Login(); }
		private void DownloadLink_Click(object sender, RequestNavigateEventArgs e) { Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri)); e.Handled = true; }
	}
}
