/*
 * Controller for the module list page. ModulesList builds DBModuleListItem_ entries from
 * DBModule.GetAllFromDatabase on first read and caches them. SearchFor lowercases the search text,
 * drops the cache and raises a change notification, so the next read queries again with the new
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Syteto.SqlScriptor.DataModel;

namespace Syteto.SqlScriptor.UI.DatabaseNow
{
	public class Page_DatabaseNow_ : UIControllerBase
	{
		string searchText;
		IList<DBModuleListItem_> items;

		public IList<DBModuleListItem_> ModulesList
		{
			get
			{
				if (items == null)
				{
					IList<DBModule> dbModules = DBModule.GetAllFromDatabase(searchText);

					items = new List<DBModuleListItem_>();
					foreach (DBModule dm in dbModules)
					{
						// The current count serves as each entry's index, giving 0, 1, 2 in query
						// order.
						DBModuleListItem_ dc = new DBModuleListItem_(items.Count, dm, searchText);
						items.Add(dc);
					}
				}
				return items;
			}
		}

		public void SearchFor(string text)
		{
			searchText = text?.ToLowerInvariant();
			items = null;
			NotifyPropertyChange("ModulesList");
		}

		public void SetColumnWidths(double[] widths)
		{
			// Widths are applied only to entries already built; before the first read of
			// ModulesList, this does nothing.
			if (items != null)
			{
				foreach (var itm in items)
				{
					itm.SetGridColumnWidths(widths);
				}
			}
		}
	}
}
