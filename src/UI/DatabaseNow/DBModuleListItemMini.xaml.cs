/*
 * Code-behind for a compact module list entry; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Syteto.SqlScriptor.UI.DatabaseNow
{
    /// <summary>
    /// Interaction logic for DBModuleListItemMini.xaml
    /// </summary>
    public partial class DBModuleListItemMini : UserControl
    {
        public DBModuleListItemMini()
        {
            InitializeComponent();
        }
    }
}
