/*
 * Fixed set of three actions a script can take. They are built once in the static constructor and
 * exposed as named fields and through AllOptions in Skip, Run, Override order for list binding.
 * ToString returns Name, so a list control shows that text.
 */
using System;
using System.Collections.Generic;
using Syteto.SqlScriptor.DataModel;

namespace Syteto.SqlScriptor.UI.MaintenanceRoutine
{
    public class ScriptExecutionAction
    {
        private static IList<ScriptExecutionAction> allChoices;

        static ScriptExecutionAction()
        {
            allChoices = new List<ScriptExecutionAction>();

            SKIP = new ScriptExecutionAction() { Type = ScriptExecutionActionType.DoNothing, Name = "Skip" };
            RUN = new ScriptExecutionAction() { Type = ScriptExecutionActionType.ExecuteScript, Name = "Run" };
            OVERRIDE = new ScriptExecutionAction() { Type = ScriptExecutionActionType.UpdateVersionRecord, Name = "Override" };

            allChoices.Add(SKIP);
            allChoices.Add(RUN);
            allChoices.Add(OVERRIDE);
        }

        public static IList<ScriptExecutionAction> AllOptions
        {
            get
            {
                return allChoices;
            }
        }

        public static ScriptExecutionAction SKIP;
        public static ScriptExecutionAction RUN;
        public static ScriptExecutionAction OVERRIDE;

        public ScriptExecutionActionType Type { get; set; }
        public String Name { get; set; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
