/*
 * Code-behind for one maintenance script row. It builds the details panel lazily and copies the
 * row's error text to the clipboard.
 */
using System.Linq;
using System.Text;
using System.Windows.Controls;
using WindowsFormsClipboard = System.Windows.Forms.Clipboard;
using System.Windows;

namespace Syteto.SqlScriptor.UI.MaintenanceRoutine
{
	/// <summary>
	/// Interaction logic for MaintenanceScriptItem.xaml
	/// </summary>
	public partial class MaintenanceScriptItem : UserControl
	{
		public MaintenanceScriptItem()
		{
			InitializeComponent();
		}

		public MaintenanceScriptItem_ DC { get { return this.DataContext as MaintenanceScriptItem_; } }

		private void Expander_Expanded(object sender, RoutedEventArgs e)
		{
			// The details panel is created on the first expand only and kept for later expands.
			if (this.panExpansion.Child != null) { return; }
			var details = new ScriptItemDetails(this.DC);
			this.panExpansion.Child = details;
		}

		private void btCopy_Click(object sender, RoutedEventArgs e)
		{
			var orgText = DC.ErrorMessageText;
			var sb = new StringBuilder();
			{
				int len = orgText.Length;
				var lastWasCR = false;
				for (int x = 0; x < len; x++)
				{
					var ch = orgText[x];
					// A LF not preceded by CR gets a CR inserted, so 'a LF b' becomes 'a CR LF b',
					// while an existing CR LF pair is copied unchanged.
					if (ch == '\n') { if (!lastWasCR) { sb.Append('\r'); } }
					lastWasCR = ch == '\r';
					sb.Append(ch);
				}
			}
			WindowsFormsClipboard.SetText(sb.ToString(), System.Windows.Forms.TextDataFormat.Text);
		}

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			// Reuses the open license window if there is one, showing it modally.
			if (BuyLicenseOfferWindow.Instance != null) { BuyLicenseOfferWindow.Instance.ShowDialog(); return; }
			var win = new BuyLicenseOfferWindow() { ShowActivated = true };
			win.ShowDialog();
		}
	}
}
