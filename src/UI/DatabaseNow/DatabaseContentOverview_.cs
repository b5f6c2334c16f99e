/*
 * Exposes the application's current server and database names for display.
 */
namespace Syteto.SqlScriptor.UI.DatabaseNow
{
	public class DatabaseContentOverview_ : UIControllerBase
	{
		public string DBServer { get { return App.DBServer; } }
		public string DBName { get { return App.DBName; } }
	}
}
