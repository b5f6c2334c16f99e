/*
 * Controller that builds a window title from App.DBServer and App.DBName, for example "Database
 * srv/Sales modules".
 */
namespace Syteto.SqlScriptor.UI.DatabaseNow
{
	public class DBModulesDetailedListWindow_ : UIControllerBase
	{
		public string WindowTitle { get { return string.Format("Database {0}/{1} modules", App.DBServer, App.DBName); } }
	}
}
