/*
 * Code-behind for the descriptor editor: Save raises OnChangesSaved only when the data context's
 * SaveChanges returns true, and Cancel always raises OnCanceled. Dispose drops both handlers, so
 * the control no longer holds its listeners.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Syteto.SqlScriptor.UI.DatabaseModuleNow
{
    /// <summary>
    /// Interaction logic for UpdatingDBMDescriptor.xaml
    /// </summary>
    public partial class UpdatingDBMDescriptor : UserControl, IDisposable
    {
		/// <summary>
		/// Both raised with null event args.
		/// </summary>
		public EventHandler<EventArgs> OnChangesSaved;
		public EventHandler<EventArgs> OnCanceled;

		public UpdatingDBMDescriptor()
        {
            InitializeComponent();
        }

		public UpdatingDBMDescriptor_ DC { get { return this.DataContext as UpdatingDBMDescriptor_; } }

		private void btSave_Click(object sender, RoutedEventArgs e)
		{
			// A false result raises nothing.
			if (DC.SaveChanges() && OnChangesSaved != null)
			{
				OnChangesSaved(this, null);
			}
		}

		private void btCancel_Click(object sender, RoutedEventArgs e)
		{
			if (OnCanceled != null)
			{
				OnCanceled(this, null);
			}
		}

		public void Dispose()
		{
			OnChangesSaved = null;
			OnCanceled = null;
		}
    }
}
