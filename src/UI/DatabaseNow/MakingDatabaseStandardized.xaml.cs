using System;
using System.Windows;
using System.Windows.Controls;

namespace Syteto.SqlScriptor.UI.DatabaseNow
{
	/// <summary>
	/// Interaction logic for MakingDatabaseStandardized.xaml
	/// </summary>
	public partial class MakingDatabaseStandardized : UserControl, IDisposable
	{
		/// <summary>
		/// Raised with null event args once the missing table and procedure are created.
		/// </summary>
		public EventHandler<EventArgs> OnIssueFixed;

		public MakingDatabaseStandardized()
		{
			InitializeComponent();
		}

		public MakingDatabaseStandardized_ DC { get { return this.DataContext as MakingDatabaseStandardized_; } }

		private void btFixIt_Click(object sender, RoutedEventArgs e)
		{
			if (DC.FixIt() && OnIssueFixed != null)
			{
				OnIssueFixed(this, null);
			}
		}

		public void Dispose()
		{
			OnIssueFixed = null;
		}
	}
}
