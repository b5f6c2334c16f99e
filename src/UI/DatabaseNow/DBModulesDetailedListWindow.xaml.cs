/*
 * Keeps at most one detailed-list window through the static Instance. Open creates the window on
 * first use or after the last one closed, then shows it. Window_Closed clears Instance so the next
 * Open builds a new window, since a closed WPF window cannot be shown again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using Syteto.SqlScriptor.DataModel;

namespace Syteto.SqlScriptor.UI.DatabaseNow
{
    /// <summary>
    /// Interaction logic for DBModulesDetailedListWindow.xaml
    /// </summary>
    public partial class DBModulesDetailedListWindow : Window
    {
        public static DBModulesDetailedListWindow Instance { get; private set; }
        public DBModulesDetailedListWindow()
        {
            InitializeComponent();
        }

        public static void Open()
        {
            if (Instance == null)
            {
                Instance = new DBModulesDetailedListWindow();
                Instance.ShowActivated = true;
            }

            Instance.Show();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Instance = null;
        }
    }
}
