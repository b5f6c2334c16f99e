/*
 * Code-behind for a module update entry. It loads its XAML and exposes its DataContext as
 * DBModuleUpdateItem_, or null when the context is of another type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Syteto.SqlScriptor.UI.DatabaseNow
{
    /// <summary>
    /// Interaction logic for DBModuleUpdateItem.xaml
    /// </summary>
    public partial class DBModuleUpdateItem : UserControl
    {
        public DBModuleUpdateItem()
        {
            InitializeComponent();
        }

        public DBModuleUpdateItem_ DC { get { return DataContext as DBModuleUpdateItem_; } }
    }
}
