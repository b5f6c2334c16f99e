/*
 * View model for one script row in the maintenance list. It decides whether the row is usable
 * under the current license and picks its default action. It derives colors, icons and status text
 * from the script's error, execution time and file hash. Do runs the chosen action and then
 * re-announces every bound property.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Syteto.SqlScriptor.UI.MaintenanceRoutine
{
	public class MaintenanceScriptItem_ : UIControllerBase
	{
		#region Init
		private int index;
		/// <summary>
		/// Default star weights for the six row columns, overwritten by SetGridColumnWidths.
		/// </summary>
		double[] columnWidth = new[] { 150.0, 200, 100, 150, 300, 50 };
		public MaintenanceScriptItem_(int index, DataModel.DBModuleVersion v)
		{
			this.index = index;
			this.scriptItem = v;
			UpdateAssumptions();
		}

		public bool IsLicensed { get; private set; }
		public void UpdateAssumptions()
		{
			var licensed = Support.License.IsLicensed || Support.License.IsInTrialPeriod || scriptItem.ExecutedDateTime != null;
			// && binds tighter than ||, so an unlicensed, unexecuted script is still allowed when
			// it is among the first 24 rows and its content is under 5120 characters. Index 23
			// gives 24/5 = 4, which passes; index 24 gives 25/5 = 5, which fails.
			IsLicensed = licensed || (((this.index + 1) / 5) < 5) && (string.IsNullOrEmpty(scriptItem.ScriptFile.FileContent) || scriptItem.ScriptFile.FileContent.Length < (1024 * 5));
			// Writes the field directly, so OnSelectedActionChanged is not raised. Rows that are
			// unlicensed, have an error or were already executed default to SKIP; all others
			// default to RUN.
			if (!IsLicensed || !String.IsNullOrEmpty(scriptItem.Error) || scriptItem.ExecutedDateTime != null) { this.selectedAction = ScriptExecutionAction.SKIP; }
			else { this.selectedAction = ScriptExecutionAction.RUN; }
			NotifyPropertyChange("UnlicensedInstallationPadVisibility,LicensedInstallationItemVisibility,ActionSelectionVisibility");
		}

		public string BackgroundColor
		{
			get
			{
				var item = this.scriptItem;
				// An error takes precedence; executed scripts are then split by whether the file
				// still matches its recorded hash.
				if ((item != null && !String.IsNullOrEmpty(item.Error)) || !String.IsNullOrEmpty(ErrorMessageText)) { return MatressColor("#FFE8E8,#FFF0F0"); }
				var result = MatressColor("#F0F0F0,#E8E8E8");
				if (item == null) { return result; }
				if (item.ExecutedDateTime != null)
				{
					if (item.ScriptFile == null || !String.Equals(item.ScriptFileHash, item.ScriptFile.FileHash)) { return MatressColor("#F8F8E8,#FFFFF0"); }
					return MatressColor("#E8F8E8,#F0FFF0");
				}
				return result;
			}
		}
		private string MatressColor(string pair)
		{
			var pairList = pair.Split(',');
			// Even indexes take the second color and odd ones the first, so index 0 with
			// "#F0F0F0,#E8E8E8" gets #E8E8E8 and the rows alternate.
			if ((this.index % 2 == 0)) { return pairList[1]; }
			return pairList[0];
		}
		#endregion

		public DataModel.DBModuleVersion ScriptItem { get { return this.scriptItem; } }
		public string ScriptStatusMessage
		{
			get
			{
				var item = this.scriptItem;
				if (item == null) { return "Unknown"; }
				// Follows the same precedence as BackgroundColor, returning an empty string for
				// scripts not yet executed.
				if (!String.IsNullOrEmpty(item.Error)) { return item.Error; }
				if (item.ExecutedDateTime != null)
				{
					if (item.ScriptFile == null) { return "Script is missing"; }
					if (!String.Equals(item.ScriptFileHash, item.ScriptFile.FileHash)) { return "Script is changed"; }
					return "Done";
				}
				return String.Empty;
			}
		}
		public string StatusIndicatorImageSource
		{
			get
			{
				if ((scriptItem != null && !String.IsNullOrEmpty(scriptItem.Error)) || !String.IsNullOrEmpty(ErrorMessageText)) { return "/SqlScriptor;component/Resources/crosstick.png"; }
				var item = this.scriptItem;
				if (item == null) { return null; }
				if (item.ExecutedDateTime != null)
				{
					if (item.ScriptFile == null || !String.Equals(item.ScriptFileHash, item.ScriptFile.FileHash)) { return "/SqlScriptor;component/Resources/yellowtick.png"; }
					return "/SqlScriptor;component/Resources/tick.png";
				}
				return "/SqlScriptor;component/Resources/tickbox.png";
			}
		}
		public string ScriptExecutedTime { get { if (scriptItem == null || scriptItem.ExecutedDateTime == null) { return null; } return scriptItem.ExecutedDateTime.Value.ToString("yyyy/MM/dd HH:mm"); } }
		public string ScriptExecutedByWho { get { if (scriptItem == null || scriptItem.ExecutedDateTime == null) { return null; } return string.Format("{0} @ {1}", this.scriptItem.ExecutedByUser, this.scriptItem.ExecutedFromMachine); } }
		public string ScriptKeywords { get { if (this.scriptItem == null) { return null; } return this.scriptItem.Keywords; } }

		public Visibility ActionSelectionVisibility
		{
			get
			{
				if (!String.IsNullOrEmpty(this.scriptItem.Error)) { return Visibility.Hidden; }
				if (!IsLicensed) { return Visibility.Hidden; }
				// An executed script keeps its selector only when its file exists and the file's
				// hash differs from the recorded hash.
				if (this.scriptItem.ExecutedDateTime != null)
				{
					if (this.scriptItem.ScriptFile == null || String.Equals(this.scriptItem.ScriptFileHash, this.scriptItem.ScriptFile.FileHash)) { return Visibility.Hidden; }
				}
				return Visibility.Visible;
			}
		}

		private ScriptExecutionAction selectedAction;
		public ScriptExecutionAction SelectedAction
		{
			get { return selectedAction; }
			// The handler fires only on a real change and receives null arguments, while the
			// property notification is raised on every set.
			set { if (selectedAction != value) { selectedAction = value; 
				var h = OnSelectedActionChanged; if (h != null) { h(this, null); }
			} NotifyPropertyChange("SelectedAction"); }
		}
		public IList<ScriptExecutionAction> AvailableActionChoicesList { get { return ScriptExecutionAction.AllOptions; } }

		public void RefreshAll() { NotifyPropertyChange("SelectedAction,BackgroundColor,ScriptItem,ScriptStatusMessage,StatusIndicatorImageSource,ScriptExecutedTime,ScriptExecutedByWho,ScriptKeywords,ActionSelectionVisibility"); }

		public EventHandler<EventArgs> OnSelectedActionChanged;
		public DataModel.DBModuleVersion scriptItem;
		public void Do()
		{
			// Rows whose selector is hidden are skipped, so Do acts only on rows where the user
			// could choose an action.
			if (this.ActionSelectionVisibility != Visibility.Visible) { return; }
			try
			{
				switch (this.SelectedAction.Type)
				{
					case ScriptExecutionActionType.ExecuteScript:
						scriptItem.ExecuteScript();
						break;
					case ScriptExecutionActionType.UpdateVersionRecord:
						scriptItem.OverrideRecord();
						break;
				}
				ErrorMessageText = null;
			}
			catch (Exception ex) { ErrorMessageText = ex.Message; throw new Exception(String.Format("Script {0} failed to execute!", this.scriptItem.ScriptFileName), ex); }
			RefreshAll();
		}


		/// <summary>
		/// Star-sized strings such as "150*" for the row grid's column definitions.
		/// </summary>
		public string GridColumnWidth0 { get { return string.Format("{0}*", columnWidth[0]); } }
		public string GridColumnWidth1 { get { return string.Format("{0}*", columnWidth[1]); } }
		public string GridColumnWidth2 { get { return string.Format("{0}*", columnWidth[2]); } }
		public string GridColumnWidth3 { get { return string.Format("{0}*", columnWidth[3]); } }
		public string GridColumnWidth4 { get { return string.Format("{0}*", columnWidth[4]); } }
		public string GridColumnWidth5 { get { return string.Format("{0}*", columnWidth[5]); } }
		public void SetGridColumnWidths(double[] widths)
		{
			// Copies only up to the shorter of the two arrays: extra widths are ignored and
			// missing ones keep their previous values.
			for (int i = 0; i < widths.Length; i++) { if (i >= columnWidth.Length) { break; } columnWidth[i] = widths[i]; }
			NotifyPropertyChange("GridColumnWidth0,GridColumnWidth1,GridColumnWidth2,GridColumnWidth3,GridColumnWidth4,GridColumnWidth5");
		}

		#region Licensing

		public Visibility UnlicensedInstallationPadVisibility { get { if (IsLicensed) { return Visibility.Hidden; } return Visibility.Visible; } }
		public Visibility LicensedInstallationItemVisibility { get { if (!IsLicensed) { return Visibility.Hidden; } return Visibility.Visible; } }

		#endregion

	}
}
