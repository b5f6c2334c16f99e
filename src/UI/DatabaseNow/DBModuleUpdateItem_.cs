/*
 * Adapts one DBModuleVersion for display, exposing its fields as formatted strings, plus a row
 * background and four column widths that the owner can push in through SetGridColumnWidths.
 */
using System;
using Syteto.SqlScriptor.DataModel;

namespace Syteto.SqlScriptor.UI.DatabaseNow
{
    /// <summary>
    /// View item for one recorded update of a module, shown under the module's row.
    /// </summary>
    public class DBModuleUpdateItem_ : UIControllerBase
    {
        private DBModuleVersion moduleUpdate;
        private Int32 index;

        /// <summary>
        /// Width strings for the four row columns, the same columns as the module rows.
        /// </summary>
        string[] columnWidth = new string[] { "150", "150", "100", "100" };
        public DBModuleUpdateItem_(Int32 index, DBModuleVersion moduleUpdate)
        {
            this.index = index;
            this.moduleUpdate = moduleUpdate;
        }

        /// <summary>
        /// Alternates by position: even indexes get the first colour, odd ones the second.
        /// </summary>
        public String BackgroundColor { get { return ((this.index % 2) == 0) ? "#F8F8F8" : "#FFFFFF"; } }
        public String Keywords { get { return this.moduleUpdate.Keywords; } }
        public String ScriptFileName { get { return this.moduleUpdate.ScriptFileName; } }
        /// <summary>
        /// Needs a recorded run: Value throws InvalidOperationException when ExecutedDateTime is
        /// null. The '/' in the format is the culture's date separator.
        /// </summary>
        public String ExecutedTime { get { return this.moduleUpdate.ExecutedDateTime.Value.ToString("yyyy/MM/dd HH:mm"); } }
        public String ExecutedBy { get { return string.Format("{0} @ {1}", this.moduleUpdate.ExecutedByUser, this.moduleUpdate.ExecutedFromMachine); } }

        public String GridColumnWidth0 { get { return columnWidth[0]; } }
        public String GridColumnWidth1 { get { return columnWidth[1]; } }
        public String GridColumnWidth2 { get { return columnWidth[2]; } }
        public String GridColumnWidth3 { get { return columnWidth[3]; } }

        /// <summary>
        /// Copies at most four widths, ignoring extras and keeping the old string for any column
        /// not given; each width is formatted in the current culture, then all four column
        /// properties are announced together.
        /// </summary>
        public void SetGridColumnWidths(double[] widths)
        {
            for (int i = 0; (i < widths.Length) && (i < this.columnWidth.Length); i++)
            {
                this.columnWidth[i] = widths[i].ToString();
            }

            NotifyPropertyChange("GridColumnWidth0,GridColumnWidth1,GridColumnWidth2,GridColumnWidth3");
        }
    }
}
