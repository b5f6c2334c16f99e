/*
 * Code-behind for the database page, forwarding search text and column widths to its
 * Page_DatabaseNow_ context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Syteto.SqlScriptor.UI.DatabaseNow
{
	/// <summary>
	/// Interaction logic for Page_DatabaseNow.xaml
	/// </summary>
	public partial class Page_DatabaseNow : UserControl
	{
		public Page_DatabaseNow()
		{
			InitializeComponent();
		}

		public Page_DatabaseNow_ DC { get { return this.DataContext as Page_DatabaseNow_; } }

		private void txtSearch_KeyDown(object sender, KeyEventArgs e)
		{
			// Only the Return key starts a search, using the box's full text.
			if (e.Key == Key.Return) { DC.SearchFor(this.txtSearch.Text); }
		}

		private void GridSplitter_DragCompleted(object sender, DragCompletedEventArgs e) { }

		/// <summary>
		/// Runs on every layout pass, so the context always holds the current widths of gc1 to gc4,
		/// in that order.
		/// </summary>
		private void Grid_LayoutUpdated(object sender, EventArgs e)
		{
			var result = new[] { this.gc1.ActualWidth, this.gc2.ActualWidth, this.gc3.ActualWidth, this.gc4.ActualWidth };
			this.DC.SetColumnWidths(result);
		}
	}
}
