/*
 * Holds process-wide session state in static properties. Startup creates the user preferences and
 * a License, whose constructor sets the license and trial status. StartSession records the user
 * and connection details, creates a Database and, when a module path is given, loads a DBModule
 * from that location. ConnectToDatabase opens a new SqlConnection and swaps it in, and application
 * exit closes it. Database and DBModuleOnDisk stay null until StartSession has run.
 */
using System;
using System.Windows;
using System.Data.SqlClient;
using Syteto.SqlScriptor.DataModel;
using Syteto.SqlScriptor.Support;

namespace Syteto.SqlScriptor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static UserPreferences UserPreferences { get; private set; }
        public static SqlConnection DbConnection { get; private set; }
        public static String UserName { get; private set; }
        public static String DBModulePath { get; private set; }
        public static String DBServer { get; private set; }
        public static String DBName { get; private set; }
        public static Database Database { get; private set; }
        public static DBModule DBModuleOnDisk { get; private set; }
        internal static License License { get; private set; }

        void Application_Startup(object sender, StartupEventArgs e)
        {
            UserPreferences = new UserPreferences();
            License = new License(); // to init license status
        }

        public static void StartSession(String userName, String dbModulePath, String dbServer, String dbName)
        {
            UserName = userName;
            DBModulePath = dbModulePath;
            DBServer = dbServer;
            DBName = dbName;

            Database = new Database();

            // A null or empty path skips loading, so DBModuleOnDisk keeps whatever an earlier
            // session set.
            if (!String.IsNullOrEmpty(DBModulePath))
            {
                DBModuleOnDisk = new DBModule();
                DBModuleOnDisk.LoadFromLocation(DBModulePath);
            }
        }

        /// <summary>
        /// Replaces DbConnection and disposes the previous connection; Open throws on failure,
        /// and then the new connection is disposed and DbConnection is left unchanged.
        /// </summary>
        public static SqlConnection ConnectToDatabase(String connectionString)
        {
            SqlConnection cnn = new SqlConnection(connectionString);
            try
            {
                if (cnn != null)
                    cnn.Open();
            }
            catch
            {
                cnn.Dispose();
                throw;
            }
            if (DbConnection != null)
                DbConnection.Dispose();
            DbConnection = cnn;
            return cnn;
        }

        void Application_Exit(object sender, ExitEventArgs e)
        {
            this.CleanupDatabaseConnection();
        }

        /// <summary>
        /// Errors from Close or Dispose are swallowed so shutdown goes on; if Close throws,
        /// DbConnection is not set to null.
        /// </summary>
        void CleanupDatabaseConnection()
        {
            if (DbConnection != null)
            {
                try
                {
                    DbConnection.Close();
                    DbConnection.Dispose();
                    DbConnection = null;
                }
                catch 
                { 
                }
            }
        }
    }
}
