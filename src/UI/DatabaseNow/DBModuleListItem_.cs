/*
 * View model for one database-module row. It exposes the module's name and last-update details as
 * display strings and alternates the row background by index. On demand it builds a list of update
 * items, filtered by the search text given at construction. LoadTheList fills that list once, and
 * later calls return early. Column widths are kept as strings for binding and passed down to each
 * child item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syteto.SqlScriptor.DataModel;

namespace Syteto.SqlScriptor.UI.DatabaseNow
{
    public class DBModuleListItem_:UIControllerBase
    {
        private DBModule dbModule;
        private Int32 index;
        // lazy implementation: loaded only of neccessary
        private IList<DBModuleUpdateItem_> dispalyedUpdates;
        public String SearchText { get; private set; }

        string[] columnWidth = new string[] { "150", "150", "100", "100" };
        public DBModuleListItem_(Int32 index, DBModule dbModule, String searchFor)
        {
            this.index = index;
            this.dbModule = dbModule;
            this.SearchText = searchFor;
        }

        public String BackgroundColor
        {
            get
            {
                // Even indexes give "#E8F8E8" and odd ones "#F0FFF0", so index 3 gets the second
                // color.
                if ((this.index % 2) == 0)
                    return "#E8F8E8";
                else
                    return "#F0FFF0";
            }
        }

        public String DBModuleName
        {
            get
            {
                if (this.dbModule == null)
                    return null;
                else
                    return this.dbModule.Name;
            }
        }

        public String DBModuleLastUpdateName 
        { 
            get
            {
                if (this.dbModule == null || this.dbModule.LastUpdate == null)
                    return null;
                else
                    return this.dbModule.LastUpdate.ScriptFileName;
            }
        }

        public String DBModuleLastUpdateTime
        {
            get
            {
                if (this.dbModule == null || this.dbModule.LastUpdate == null)
                    return null;
                else
                    return this.dbModule.LastUpdate.ExecutedDateTime.Value.ToString("yyyy/MM/dd HH:mm");
            }
        }

        public String DBModuleLastUpdateBy
        {
            get
            {
                if (this.dbModule == null || this.dbModule.LastUpdate == null)
                    return null;
                else
                    return string.Format("{0} @ {1}", this.dbModule.LastUpdate.ExecutedByUser, this.dbModule.LastUpdate.ExecutedFromMachine);
            }
        }

        public IList<DBModuleUpdateItem_> ModuleUpdatesList
        {
            get
            {
                // Stays null until LoadTheList runs.
                return this.dispalyedUpdates;
            }
        }

        public void LoadTheList()
        {
            // Loading happens once; since SearchText is set only in the constructor, a different
            // search needs a new instance.
            if (this.dispalyedUpdates != null)
                return;

            this.dispalyedUpdates = new List<DBModuleUpdateItem_>();

            if (this.dbModule != null)
            {
                IList<DBModuleVersion> moduleUpdates = this.dbModule.LoadDatabaseList();
                DBModuleUpdateItem_ viewItem;
                foreach (DBModuleVersion moduleUpdate in moduleUpdates)
                {
                    // SearchFor lowers SearchText and the keywords are lowered here, so matching
                    // ignores case.
                    if (string.IsNullOrEmpty(this.SearchText) || (moduleUpdate.Keywords != null && moduleUpdate.Keywords.ToLowerInvariant().IndexOf(this.SearchText) >= 0))
                    {
                        // The index is the count of items kept so far, so the filtered items are
                        // numbered 0, 1, 2… with no gaps and their row coloring still alternates.
                        viewItem = new DBModuleUpdateItem_(this.dispalyedUpdates.Count, moduleUpdate);
                        this.dispalyedUpdates.Add(viewItem);
                    }
                }
            }

            // The list is raised even when there is no module, so a binding shows an empty list
            // instead of null.
            NotifyPropertyChange("ModuleUpdatesList");
        }

        public String GridColumnWidth0 { get { return columnWidth[0]; } }
        public String GridColumnWidth1 { get { return columnWidth[1]; } }
        public String GridColumnWidth2 { get { return columnWidth[2]; } }
        public String GridColumnWidth3 { get { return columnWidth[3]; } }

        public void SetGridColumnWidths(double[] widths)
        {
            // Only as many widths as both arrays hold are copied: six incoming widths fill the
            // four slots, while two would leave slots 2 and 3 unchanged.
            for (int i = 0; (i < widths.Length) && (i < this.columnWidth.Length); i++)
            {
                this.columnWidth[i] = widths[i].ToString();
            }

            // NotifyPropertyChange splits on commas, so this raises four separate change events.
            NotifyPropertyChange("GridColumnWidth0,GridColumnWidth1,GridColumnWidth2,GridColumnWidth3");

            if (this.dispalyedUpdates != null)
            {
                foreach (DBModuleUpdateItem_ item in this.dispalyedUpdates)
                {
                    // Children get the full array, not just the first four values.
                    item.SetGridColumnWidths(widths);
                }
            }
        }
    }
}
