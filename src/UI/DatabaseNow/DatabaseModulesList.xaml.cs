/*
 * Code-behind for a user control whose only logic is a details button that calls
 * DBModulesDetailedListWindow.Open.
 */
using System.Windows;
using System.Windows.Controls;

namespace Syteto.SqlScriptor.UI.DatabaseNow
{
    public partial class DatabaseModulesList : UserControl
    {
        public DatabaseModulesList()
        {
            InitializeComponent();
        }

        private void btDetails_Click(object sender, RoutedEventArgs e) {
            DBModulesDetailedListWindow.Open();
        }
    }
}
