/*
 * View model for the login window. It prefills the server, database and module folder from the
 * saved user preferences. Login validates the form, connects using a connection string built from
 * the fields, starts the session and saves the chosen values back to the preferences. It then
 * opens MainWindow and closes the login window. Any failure along the way is written to
 * ErrorMessageText and stops the sequence. The view model also listens for the update check so it
 * can show a new-version notice.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;
using System.Windows;
using Syteto.SqlScriptor.Support;
using Syteto.SqlScriptor.DataModel;

namespace Syteto.SqlScriptor.UI
{
	public class Login_ : UIControllerBase
	{
		string userLoginName;
		string dbModuleLocation;
		string dbServer;
		string dbName;
		/// <summary>
		/// Starts with Windows authentication, so the SQL login fields start hidden.
		/// </summary>
		bool isWindowsAuthentication = true;
		string dbLogin;
		string dbPassword;

		public Login_() : base()
		{
			userLoginName = Environment.UserName;

			// Without preferences, the three fields start empty.
			if (Preferences != null)
			{
				dbModuleLocation = Preferences.DBModule.SelectedItem;
				dbServer = Preferences.DBServer.SelectedItem;
				dbName = Preferences.DBName.SelectedItem;
			}

			// The update check completes in its own time, so its event refreshes the notice
			// binding whenever it finishes.
			CheckUpdate.OnCheckCompleted += UpdateCheckCompleted;

		}

		public string Title
		{
			get
			{
				return string.Format("Please login - SQL Scriptor version {0}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
			}
		}


		public UserPreferences Preferences { get { return App.UserPreferences; } }

		public string UserLoginName { get { return userLoginName; } set { userLoginName = value; NotifyPropertyChange("UserLoginName"); } }
		public string ComputerName { get { return Environment.MachineName; } }
		public string DBModuleLocation { get { return dbModuleLocation; } set { dbModuleLocation = value; NotifyPropertyChange("DBModuleLocation"); } }
		public string DatabaseServerName { get { return dbServer; } set { dbServer = value; NotifyPropertyChange("DatabaseServerName"); } }
		public string DatabaseName { get { return dbName; } set { dbName = value; NotifyPropertyChange("DatabaseName"); } }
		public bool IsWindowsAuthentication
		{
			get { return isWindowsAuthentication; }
			set
			{
				if (isWindowsAuthentication != value)
				{
					isWindowsAuthentication = value;
					// SQLLoginVisibility is derived from this flag, so the notification names it
					// together with IsWindowsAuthentication, and only when the value actually
					// changes.
					NotifyPropertyChange("IsWindowsAuthentication,SQLLoginVisibility");
				}
			}
		}
		public string DatabaseLogin { get { return dbLogin; } set { dbLogin = value; NotifyPropertyChange("DatabaseLogin"); } }
		public string DatabasePassword { get { return dbPassword; } set { dbPassword = value; NotifyPropertyChange("DatabasePassword"); } }

		public Visibility SQLLoginVisibility { get { if (isWindowsAuthentication) { return Visibility.Collapsed; } return Visibility.Visible; } }

		public string SqlConnectionString 
		{
			get
			{
				// The builder quotes each value, so a separator typed into a field stays in that field.
				SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder { DataSource = dbServer, InitialCatalog = dbName, IntegratedSecurity = isWindowsAuthentication, ConnectTimeout = 6000 };
				// Credentials are added only for SQL authentication, and null fields become empty
				// strings.
				if (!isWindowsAuthentication)
				{
					builder.UserID = dbLogin ?? string.Empty;
					builder.Password = dbPassword ?? string.Empty;
				}

				return builder.ConnectionString;
			}
		}

		public void Login()
		{
			// Checks run in order: server, database, user name, then module folder. The first one
			// that fails sets the message and returns.
			if (string.IsNullOrEmpty(dbServer))
			{
				ErrorMessageText = "Please specify the name or address of Database Server";
				return;
			}
			if (string.IsNullOrEmpty(dbName))
			{
				ErrorMessageText = "Please specify the name of the database";
				return;
			}

			if (string.IsNullOrEmpty(userLoginName))
			{
				ErrorMessageText = "Please specify your name.";
				return;
			}

			// The module folder is optional; only a non-empty path has to exist.
			if ((!string.IsNullOrEmpty(dbModuleLocation))
				&& (!System.IO.Directory.Exists(dbModuleLocation)))
			{
				ErrorMessageText = "Location of DB Module that you specified is not exist.\nPlease specify existing folder location or leave it empty.";
				return;
			}

			//
			// Connect to DB
			//
			try
			{
				// If the connection fails, nothing is saved and the window stays open.
				App.ConnectToDatabase(SqlConnectionString);
			}
			catch(Exception ex)
			{
				ErrorMessageText = string.Format("Failed to connect to database!\nError: {0}", ex.Message);
				return;
			}

			//
			// Start session.
			//
			try
			{
				App.StartSession(userLoginName, dbModuleLocation, dbServer, dbName);
				// Reading this property runs a query, so a connection without read permission
				// fails here and gets the permissions hint. The result itself is discarded.
				bool t = App.Database.IsModulesVersionTablePresent;
			}
			catch (Exception ex)
			{
				ErrorMessageText = string.Format("Failed to connect to database!\nMay be credentials you use don't have sufficient security permissions in targeted database?\nError: {0}", ex.Message);
				return;
			}


			//
			// Save user preferences.
			//
			Preferences.DBModule.SelectedItem = dbModuleLocation;
			Preferences.DBServer.SelectedItem = dbServer;
			Preferences.DBName.SelectedItem = dbName;
			// The login name is stored but the password is not.
			Preferences.DBLogin.SelectedItem = dbLogin;
			Preferences.Save();

			MainWindow wnd = new MainWindow();
			wnd.ShowActivated = true;
			wnd.Show();

			// The login window closes only after MainWindow has been shown.
			Syteto.SqlScriptor.UI.Login.Instance.Close();
		}

		public Visibility NewVersionNotificationVisibility
		{
			get
			{
				// Any result other than true, including a check that has not finished, keeps the
				// notice collapsed.
				if (CheckUpdate.IsNewerVersionAvaliable != true)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public string DownloadPageURL { get { return CheckUpdate.ProductPageURL; } }

		void UpdateCheckCompleted(object caller, EventArgs e)
		{
			NotifyPropertyChange("NewVersionNotificationVisibility");
		}
	}
}
