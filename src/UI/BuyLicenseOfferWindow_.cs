/*
 * Backs the unlicensed-installation window. It exposes a title carrying the running assembly's
 * version, the installation key, and message colors that follow the current license state. It also
 * checks and installs a key the user types in.
 */
using System;
using System.Reflection;

namespace Syteto.SqlScriptor.UI
{
	public class BuyLicenseOfferWindow_ : UIControllerBase
	{
		public string Title { get { return String.Format("Unlicensed Installation of SQL Scriptor version {0}", Assembly.GetExecutingAssembly().GetName().Version); } }
		public string InstallationKey { get { return Support.License.InstallationKey; } }
		public string ErrorMessageBackgroudColor { get { if (!Support.License.IsLicensed) { return "#FFFFFF00"; } return "#80EEFFEE"; } }
		public string ErrorMessageTextColor { get { if (!Support.License.IsLicensed) { return "#FFFF0000"; } return "#FF008000"; } }
		/// <summary>
		/// Returns true only when the key passes validation and installs without throwing. Every
		/// path sets ErrorMessageText and re-announces both color properties, so the bound colors
		/// are read again after any change to the license state.
		/// </summary>
		public bool TestTheKey(string key)
		{
			if (Support.License.IsTheKeyValid(key))
			{
				try { Support.License.InstallTheKey(key); ErrorMessageText = "Thank you! New license key has been successully installed. You might need to re-start this application to ensure all functionality is at full."; NotifyPropertyChange("ErrorMessageBackgroudColor,ErrorMessageTextColor"); return true; }
				catch (Exception ex) { this.ErrorMessageText = ex.Message; NotifyPropertyChange("ErrorMessageBackgroudColor,ErrorMessageTextColor"); return false; }
			}
			this.ErrorMessageText = "This is not valid license key for this instance. Please make sure you are copying the correct portion of the text supplied to you as the license key.";
			NotifyPropertyChange("ErrorMessageBackgroudColor,ErrorMessageTextColor");
			return false;
		}
	}
}
