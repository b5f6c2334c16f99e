/*
 * Code-behind for a module list entry bound to a DBModuleListItem_. Expanding the expander asks
 * the controller to load its list. When a data context arrives that carries search text, the
 * expander is opened so the matching entry shows its contents.
 */
using System.Windows;
using System.Windows.Controls;

namespace Syteto.SqlScriptor.UI.DatabaseNow
{
    /// <summary>
    /// Interaction logic for DBModuleListItem.xaml
    /// </summary>
    public partial class DBModuleListItem : UserControl
    {
        public DBModuleListItem()
        {
            InitializeComponent();
        }

        public DBModuleListItem_ DC { get { return DataContext as DBModuleListItem_; } }

        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            DC.LoadTheList();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DBModuleListItem_ cc = DC;
            if ((cc != null) && (!string.IsNullOrEmpty(cc.SearchText)))
            {
                Exp.IsExpanded = true;
            }
        }
    }
}
