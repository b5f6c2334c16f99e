using System.Windows.Controls;

namespace Syteto.SqlScriptor.UI.DatabaseNow
{
	/// <summary>
	/// Interaction logic for DatabaseContentOverview.xaml
	/// </summary>
	public partial class DatabaseContentOverview : UserControl
	{
		public DatabaseContentOverview()
		{
			InitializeComponent();
		}
	}
}
