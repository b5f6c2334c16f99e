/*
 * Read-only controller that exposes the name and description of App.DBModuleOnDisk, or null for
 * both when no module is loaded; each get reads the current value.
 */
using System.ComponentModel;
using Syteto.SqlScriptor.DataModel;

namespace Syteto.SqlScriptor.UI.DatabaseModuleNow
{
	public class ViewingDBMDescriptor_ : UIControllerBase
	{
		public string ModuleName { get { if (App.DBModuleOnDisk == null) return null; return App.DBModuleOnDisk.Name; } }
		public string ModuleDescription { get { if (App.DBModuleOnDisk == null) return null; return App.DBModuleOnDisk.Description; } }
	}

}
