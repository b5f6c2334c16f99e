/*
 * Backs the maintenance-routine page. It splits the full list of module updates from disk into a
 * history part and an actionable part, and lets the user pick an action per script, with the
 * choice carried down to later scripts. It runs the chosen actions on a background thread and
 * reports progress. The list properties load lazily through LoadLists, which SearchFor also
 * reruns, and ItemActionSelectionChanged is wired to every item LoadLists creates. StartAction
 * starts Do, and IsUserInputEnabled is false while Do runs. Column widths are kept here and pushed
 * to each item.
 */
using Syteto.SqlScriptor.DataModel;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace Syteto.SqlScriptor.UI.MaintenanceRoutine
{
    public class Page_MaintenanceRoutine_ : UIControllerBase
    {
        private IList<MaintenanceScriptItem_> historyItems;
        private IList<MaintenanceScriptItem_> displayedItems;
        private string searchText;
        private int progressMaximum;
        private int progressValue;
        /// <summary>
        /// Star weights for six grid columns, exposed as GCW0 to GCW5; 150.0 becomes "150*".
        /// </summary>
        private double[] columnWidths = new double[6]
        {
        150.0,
        200.0,
        100.0,
        150.0,
        300.0,
        50.0
        };
        /// <summary>
        /// Non-null only while Do runs; StartAction and IsUserInputEnabled test it.
        /// </summary>
        private Thread actionThread;
        /// <summary>
        /// True while ItemActionSelectionChanged is rewriting other items, so any events those
        /// changes raise are ignored.
        /// </summary>
        private bool isSelfChanging;

        public IList<MaintenanceScriptItem_> ScriptItemsList
        {
            get
            {
                if (displayedItems == null)
                {
                    LoadLists();
                }
                return displayedItems;
            }
        }

        public IList<MaintenanceScriptItem_> HistoryItemsList
        {
            get
            {
                if (historyItems == null)
                {
                    LoadLists();
                }
                return historyItems;
            }
        }

        private void LoadLists()
        {
            // Items are used in list order, and the history split below depends on that order.
            IList<DBModuleVersion> list = App.DBModuleOnDisk.LoadFullListOfUpdates();
            // Handlers are removed from the old items first, so the replaced items stop driving
            // ItemActionSelectionChanged.
            if (displayedItems != null)
            {
                foreach (MaintenanceScriptItem_ displayedItem in displayedItems)
                {
                    displayedItem.OnSelectedActionChanged -= ItemActionSelectionChanged;
                }
            }
            if (historyItems != null)
            {
                foreach (MaintenanceScriptItem_ historyItem in historyItems)
                {
                    historyItem.OnSelectedActionChanged -= ItemActionSelectionChanged;
                }
            }
            displayedItems = new List<MaintenanceScriptItem_>();
            historyItems = new List<MaintenanceScriptItem_>();
            bool isInHistory = true;
            foreach (DBModuleVersion item in list)
            {
                // History is the leading run of executed items whose stored hash still equals the
                // file's hash, and it applies only when there is no search. The first item that
                // fails this test ends history for good. For example, executed, executed, pending,
                // executed puts two items in history and the last two in the displayed list.
                if (string.IsNullOrEmpty(searchText) && isInHistory && (item.ExecutedDateTime.HasValue && item.ScriptFile != null && string.Equals(item.ScriptFileHash, item.ScriptFile.FileHash)))
                {
                    // Each item gets its index within its own list.
                    MaintenanceScriptItem_ newHistoryItem = new MaintenanceScriptItem_(historyItems.Count, item);
                    historyItems.Add(newHistoryItem);
                    newHistoryItem.OnSelectedActionChanged += ItemActionSelectionChanged;
                }
                else
                {
                    isInHistory = false;
                    // searchText is already lowercased, so this is a case-insensitive substring
                    // test on Keywords. Items with no keywords are hidden during a search.
                    if (string.IsNullOrEmpty(searchText) || (!string.IsNullOrEmpty(item.Keywords) && item.Keywords.ToLowerInvariant().IndexOf(searchText) >= 0))
                    {
                        MaintenanceScriptItem_ newDisplayedItem = new MaintenanceScriptItem_(displayedItems.Count, item);
                        displayedItems.Add(newDisplayedItem);
                        newDisplayedItem.OnSelectedActionChanged += ItemActionSelectionChanged;
                    }
                }
            }
            NotifyPropertyChange("ScriptItemsList,HistoryItemsList,HistorySectionVisibility,HistoryOverviewScriptsText,HistoryOverviewExecutedTimeText,HistoryOverviewExecutedByText");
        }

        public void UpdateItemsLicensing()
        {
            if (displayedItems != null)
            {
                foreach (MaintenanceScriptItem_ displayedItem in displayedItems)
                {
                    // Only the displayed items are refreshed; history items are left as they are.
                    displayedItem.UpdateAssumptions();
                }
            }
        }

        public void SearchFor(string searchText)
        {
            // Empty input becomes null, which also brings back the history split in LoadLists.
            this.searchText = (string.IsNullOrEmpty(searchText) ? null : searchText.ToLowerInvariant());
            LoadLists();
        }

        public Visibility HistorySectionVisibility
        {
            get
            {
                if (historyItems == null)
                {
                    LoadLists();
                }
                return (historyItems.Count <= 0) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public string HistoryOverviewScriptsText
        {
            get
            {
                if (historyItems == null || historyItems.Count < 1)
                {
                    return null;
                }
                return string.Format("{0} - {1}", historyItems[0].ScriptItem.ScriptFileName, historyItems[historyItems.Count - 1].ScriptItem.ScriptFileName);
            }
        }

        public string HistoryOverviewExecutedTimeText
        {
            get
            {
                if (historyItems == null || historyItems.Count < 1)
                {
                    return null;
                }
                // Value is set for every history item, because LoadLists admits only items with
                // ExecutedDateTime to history. The time shown is that of the last item in the
                // history run.
                return historyItems[historyItems.Count - 1].scriptItem.ExecutedDateTime.Value.ToString("yyyy/MM/dd HH:mm");
            }
        }

        public string HistoryOverviewExecutedByText
        {
            get
            {
                if (historyItems == null || historyItems.Count < 1)
                {
                    return null;
                }
                return string.Format("{0} @ {1}", historyItems[historyItems.Count - 1].scriptItem.ExecutedByUser, historyItems[historyItems.Count - 1].scriptItem.ExecutedFromMachine);
            }
        }

        public Visibility ProgressVisibility
        {
            get
            {
                // Hidden until Do has counted at least one action; a run with nothing to do keeps
                // it hidden.
                if (progressMaximum <= 0)
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }

        public int ProgressMaximum => progressMaximum;

        public int ProgressValue => progressValue;

        public bool IsUserInputEnabled => actionThread == null;

        public string GCW0 => string.Format("{0}*", columnWidths[0]);

        public string GCW1 => string.Format("{0}*", columnWidths[1]);

        public string GCW2 => string.Format("{0}*", columnWidths[2]);

        public string GCW3 => string.Format("{0}*", columnWidths[3]);

        public string GCW4 => string.Format("{0}*", columnWidths[4]);

        public string GCW5 => string.Format("{0}*", columnWidths[5]);

        public void SetGridColumnWidth(double[] widths)
        {
            // Copies only as many widths as both arrays hold, so a short array leaves the
            // remaining widths unchanged. The items still receive the caller's full array.
            for (int i = 0; i < widths.Length && i < columnWidths.Length; i++)
            {
                columnWidths[i] = widths[i];
            }
            NotifyPropertyChange("GCW0,GCW1,GCW2,GCW3,GCW4,GCW5");
            if (historyItems != null)
            {
                foreach (MaintenanceScriptItem_ historyItem in historyItems)
                {
                    historyItem.SetGridColumnWidths(widths);
                }
            }
            if (displayedItems != null)
            {
                foreach (MaintenanceScriptItem_ displayedItem in displayedItems)
                {
                    displayedItem.SetGridColumnWidths(widths);
                }
            }
        }

        private void ItemActionSelectionChanged(object sender, EventArgs e)
        {
            if (!isSelfChanging)
            {
                isSelfChanging = true;
                MaintenanceScriptItem_ changedItem = sender as MaintenanceScriptItem_;
                if (changedItem != null)
                {
                    // Items up to and including the changed one are passed over; the walk then
                    // acts only on the items after it.
                    bool isBeforeChangedItem = true;
                    // A changed item outside the displayed list, such as a history item, is never
                    // matched, so nothing is changed.
                    foreach (MaintenanceScriptItem_ displayedItem in displayedItems)
                    {
                        bool isChainEnd = false;
                        if (isBeforeChangedItem)
                        {
                            isBeforeChangedItem = (displayedItem != changedItem);
                        }
                        else
                        {
                            // The new action spreads forward until it meets an item that already
                            // differs. For example, if item 1 is set to ExecuteScript, items 2 and
                            // 3 are DoNothing and item 4 is not, then items 2 and 3 get RUN and
                            // the walk stops at item 4. Setting DoNothing instead marks the
                            // following non-DoNothing items SKIP, up to the next DoNothing item.
                            switch (changedItem.SelectedAction.Type)
                            {
                                case ScriptExecutionActionType.DoNothing:
                                    if (displayedItem.SelectedAction.Type != ScriptExecutionActionType.DoNothing)
                                        displayedItem.SelectedAction = ScriptExecutionAction.SKIP;
                                    else
                                        isChainEnd = true;
                                    break;
                                case ScriptExecutionActionType.ExecuteScript:
                                    if (displayedItem.SelectedAction.Type == ScriptExecutionActionType.DoNothing)
                                        displayedItem.SelectedAction = ScriptExecutionAction.RUN;
                                    else
                                        isChainEnd = true;
                                    break;
                                case ScriptExecutionActionType.UpdateVersionRecord:
                                    if (displayedItem.SelectedAction.Type == ScriptExecutionActionType.DoNothing)
                                    {
                                        displayedItem.SelectedAction = ScriptExecutionAction.OVERRIDE;
                                    }
                                    else
                                    {
                                        isChainEnd = true;
                                    }
                                    break;
                            }
                        }
                        if (isChainEnd)
                        {
                            break;
                        }
                    }
                    isSelfChanging = false;
                }
            }
        }

        public void StartAction()
        {
            // Only one run can happen at a time; a second call while Do is active does nothing.
            if (actionThread == null)
            {
                actionThread = new Thread(Do);
                actionThread.IsBackground = true;
                actionThread.Start();
                NotifyPropertyChange("IsUserInputEnabled");
            }
        }

        public void Do()
        {
            try
            {
                progressMaximum = 0;
                progressValue = 0;
                // The maximum counts every item with an action, while the run below also requires
                // the item's action selector to be visible.
                foreach (MaintenanceScriptItem_ displayedItem in displayedItems)
                {
                    if (displayedItem.SelectedAction.Type != ScriptExecutionActionType.DoNothing)
                    {
                        progressMaximum++;
                    }
                }
                NotifyPropertyChange("ProgressMaximum,ProgressValue,ProgressVisibility");
                foreach (MaintenanceScriptItem_ displayedItem in displayedItems)
                {
                    if (displayedItem.ActionSelectionVisibility == Visibility.Visible && displayedItem.SelectedAction.Type != ScriptExecutionActionType.DoNothing)
                    {
                        // An exception from an item stops the remaining items, and its message
                        // goes to ErrorMessageText.
                        displayedItem.Do();
                        progressValue++;
                        NotifyPropertyChange("ProgressValue");
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessageText = ex.Message;
            }
            finally
            {
                // Cleared in every case so that StartAction can run again and input is re-enabled.
                actionThread = null;
                NotifyPropertyChange("IsUserInputEnabled");
            }
        }
    }
}
