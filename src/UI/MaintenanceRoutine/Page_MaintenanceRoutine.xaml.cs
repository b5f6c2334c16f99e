/*
 * Code-behind that forwards UI events to the Page_MaintenanceRoutine_ view model taken from
 * DataContext. The button starts the action, Enter in the search box runs a search, and a click on
 * the history overview swaps it for the detailed view. Each layout pass sends the grid's six
 * column widths. DC is null when DataContext is of another type.
 */
using System.Windows.Controls;
using System;
using Syteto.SqlScriptor.DataModel;
using System.Windows.Input;

namespace Syteto.SqlScriptor.UI.MaintenanceRoutine
{
    public partial class Page_MaintenanceRoutine : UserControl
    {
        public Page_MaintenanceRoutine()
        {
            InitializeComponent();
        }

        public Page_MaintenanceRoutine_ DC
        {
            get
            {
                return this.DataContext as Page_MaintenanceRoutine_;
            }
        }

        private void btDo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DC.StartAction();
        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.DC.SearchFor(this.txtSearch.Text);
            }
        }

        private void panHistoryOverview_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The swap goes one way; nothing here brings the overview back.
            this.panHistoryOverview.Visibility = System.Windows.Visibility.Collapsed;
            this.panHistoryDetailedView.Visibility = System.Windows.Visibility.Visible;
        }

        private void Grid_LayoutUpdated(object sender, EventArgs e)
        {
            // Runs on every layout pass and reads the current ActualWidth of columns gc0 to gc5.
            double[] widths = new double[6] { this.gc0.ActualWidth, this.gc1.ActualWidth, this.gc2.ActualWidth, this.gc3.ActualWidth, this.gc4.ActualWidth, this.gc5.ActualWidth };            
            this.DC.SetGridColumnWidth(widths);
        }
    }
}
