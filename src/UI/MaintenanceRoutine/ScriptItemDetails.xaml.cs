/*
 * Detail view for one script item. The second constructor links its DataContext view model to the
 * given item, which is done after InitializeComponent since DC reads DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Syteto.SqlScriptor.UI.MaintenanceRoutine
{
    /// <summary>
    /// Interaction logic for ScriptItemDetails.xaml
    /// </summary>
    public partial class ScriptItemDetails : UserControl
    {
        public ScriptItemDetails()
        {
            InitializeComponent();
        }

        public ScriptItemDetails(MaintenanceScriptItem_ it)
        {
            InitializeComponent();
            this.DC.LinkToItem(it);
        }

        public ScriptItemDetails_ DC
        {
            get
            {
                return this.DataContext as ScriptItemDetails_;
            }
        }
    }
}
