using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Animation;

namespace Syteto.SqlScriptor.UI
{
    public partial class BuyLicenseOfferWindow : Window
    {
        /// <summary>
        /// Set by the constructor and cleared when the window closes, so it is null while no offer
        /// window is open.
        /// </summary>
        public static BuyLicenseOfferWindow Instance { get; private set; }
        private System.Timers.Timer checkTimer = null;

        public BuyLicenseOfferWindow()
        {
            InitializeComponent();
            BuyLicenseOfferWindow.Instance = this;

            this.DataContext = new BuyLicenseOfferWindow_();

            // One-shot 500 ms timer. checkTimer_Elapsed restarts it only after a failed check, so
            // the key is polled every half second and checks never overlap.
            checkTimer = new System.Timers.Timer(500);
            checkTimer.AutoReset = false;
            checkTimer.Elapsed += checkTimer_Elapsed;
            checkTimer.Start();
        }

        public BuyLicenseOfferWindow_ DC { get { return this.DataContext as BuyLicenseOfferWindow_; } }

        /// <summary>
        /// Clears the reference to the open instance when the window closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Instance = null;
        }

        /// <summary>
        /// When focus is obtained the key is copied to clipboard and the message is shown.
        /// </summary>
        private void txtInstallationKey_GotFocus(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(txtInstallationKey.Text);
            lblInstallationKeyCopiedToClipboardMessage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// When focus is obtained and the field is empty, the text from clipboard is pasted.
        /// </summary>
        private void txtLicenseKey_GotFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtLicenseKey.Text))
            {
                string lk = Clipboard.GetText();
                // Line breaks are stripped so a key copied across several lines becomes a single
                // string.
                lk = lk.Replace("\n", string.Empty).Replace("\r", string.Empty);
                txtLicenseKey.Text = lk;
            }
        }

        /// <summary>
        /// Button 'No thanks' click handler.
        /// </summary>
        private void btNoThanks_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Button 'Buy Now' click handler.
        /// </summary>
        private void btBuyNow_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(string.Format("http://vendor.example/Product~SqlScriptor~BuyLicense?installationKey={0}", DC.InstallationKey)));
            // Marks the click as handled so it does not route any further.
            e.Handled = true;
        }

        /// <summary>
        /// Timer that checks if the typed license key is valid and upon success
        /// applies the licensing changes and disables the offer.
        /// </summary>
        private void checkTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, but the controls must be read and changed on
            // the window's dispatcher. Invoke waits until the block has finished.
            this.Dispatcher.Invoke(new Action(() =>
            {
                string lk = txtLicenseKey.Text;
                lk = lk.Replace("\n", string.Empty).Replace("\r", string.Empty);
                // Empty text skips TestTheKey and simply keeps polling.
                if (!string.IsNullOrEmpty(lk) && DC.TestTheKey(lk))
                {
                    btBuyNow.IsEnabled = false;
                    txtLicenseKey.IsEnabled = false;
                    btNoThanks.Content = "Close";
                    // The timer is not restarted on this branch, so checking stops once a key is
                    // accepted.
                    MainWindow.Instance.ApplyLicensingChanges();
                }
                else
                {
                    checkTimer.Start();
                }
            }));
        }
    }
}
