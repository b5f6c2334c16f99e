/*
 * Edit-form controller for the name and description of App.DBModuleOnDisk. It copies both values
 * when constructed, and bindings change these copies with change notifications. SaveChanges writes
 * the copies back through UpdateAndSave. On failure it sets ErrorMessageText and returns false
 * instead of throwing.
 */
using System;

namespace Syteto.SqlScriptor.UI.DatabaseModuleNow
{
	public class UpdatingDBMDescriptor_ : UIControllerBase
	{
		string dbModuleName;
		string dbModuleDescription;

		public UpdatingDBMDescriptor_()
		{
			if (App.DBModuleOnDisk != null) 
			{
				dbModuleName = App.DBModuleOnDisk.Name;
				dbModuleDescription = App.DBModuleOnDisk.Description;
			}
		}

		public string ModuleName 
		{ 
			get {  return dbModuleName; }
			set
			{
				dbModuleName = value;
				NotifyPropertyChange("ModuleName");
			}
		}

		public string ModuleDescription 
		{
			get { return dbModuleDescription; }
			set
			{
				dbModuleDescription = value;
				NotifyPropertyChange("ModuleDescription");
			}
		}

		public bool SaveChanges()
		{
			// An empty name is rejected before anything is written to disk. The description may be
			// empty.
			if (string.IsNullOrEmpty(dbModuleName))
			{
				ErrorMessageText = "Please specify name of this Database Module.";
				return false;
			}
			//
			// Try to save
			//
			try
			{
				App.DBModuleOnDisk.UpdateAndSave(dbModuleName, dbModuleDescription);
			}
			catch (Exception ex)
			{
				ErrorMessageText = string.Format("Failed to save changes to file!\nError:{0}", ex.Message);
				return false;
			}

			return true;
		}
	}
}
