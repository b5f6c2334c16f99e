/*
 * Code-behind for a view that, when its edit button is clicked, calls the OnEditClick delegate
 * with itself as sender and null arguments.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Syteto.SqlScriptor.UI.DatabaseModuleNow
{
    /// <summary>
    /// Interaction logic for ViewingDBMDescriptor.xaml
    /// </summary>
    public partial class ViewingDBMDescriptor : UserControl
    {
		public EventHandler<EventArgs> OnEditClick;

		public ViewingDBMDescriptor()
        {
            InitializeComponent();
        }

		private void btEdit_Click(object sender, RoutedEventArgs e)
		{
			if (OnEditClick != null)
			{
				OnEditClick(this, null);
			}
		}
    }
}
