/*
 * View model for a script row's details panel. It reports when the script file is missing and
 * otherwise splits the file into GO-separated parts for display.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace Syteto.SqlScriptor.UI.MaintenanceRoutine
{
	public class ScriptItemDetails_ : UIControllerBase
	{
		#region Init
		MaintenanceScriptItem_ linkedItem;
		/// <summary>
		/// Linking re-announces all bound properties so the panel reads the new item.
		/// </summary>
		public void LinkToItem(MaintenanceScriptItem_ v) { this.linkedItem = v; RefreshAll(); }
		public void RefreshAll() { NotifyPropertyChange("NoFileMessageVisibility,NoFileMessageText,FileDetailsVisibility,ScriptPartsList"); }
		#endregion

		public Visibility NoFileMessageVisibility { get { if (linkedItem == null || linkedItem.ScriptItem == null || linkedItem.ScriptItem.ScriptFile != null) { return Visibility.Collapsed; } return Visibility.Visible; } }
		public string NoFileMessageText
		{
			get
			{
				if (linkedItem == null || linkedItem.ScriptItem == null) { return null; }
				if (linkedItem.ScriptItem.ScriptFile != null) { return null; }
				// The stored name gets .sql as its extension, replacing any existing one, so
				// "001_init" is shown as "001_init.sql".
				var fileName = System.IO.Path.ChangeExtension(linkedItem.ScriptItem.ScriptFileName, ".sql");
				return string.Format("File '{0}' is missing from {1}", fileName, App.DBModulePath);
			}
		}

		public Visibility FileDetailsVisibility { get { if (linkedItem == null || linkedItem.ScriptItem == null || linkedItem.ScriptItem.ScriptFile == null) { return Visibility.Collapsed; } return Visibility.Visible; } }
		IList<ScriptPartItem_> parts = null;
		public IList<ScriptPartItem_> ScriptPartsList
		{ 
			get 
			{
				if (linkedItem == null || linkedItem.ScriptItem == null || linkedItem.ScriptItem.ScriptFile == null) { return null; }
				// Parts are built on the first read and cached for every later read.
				if (parts == null)
				{
					parts = new List<ScriptPartItem_>();
					var strScriptText = linkedItem.ScriptItem.ScriptFile.FileContent;
					var subscripts = DataModel.ScriptGoPart.BreakScriptToGOParts(strScriptText);
					foreach (var script in subscripts)
					{
						// Each part's StartLineNumber is shifted by one, so a part starting at 0
						// is passed as 1.
						var item = new ScriptPartItem_(script.StartLineNumber + 1, script.StrSQL);
						parts.Add(item);
					}
				}
				return parts;
			}
		}
	}
}
