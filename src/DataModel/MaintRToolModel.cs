/*
 * Two enums supply integer codes, one for how a script execution was recorded and one for the
 * action to take.
 */
using System.Data.SqlClient;

namespace Syteto.SqlScriptor.DataModel
{
	public enum ScriptExecutionType
	{
		ScriptExecuted = 0,
		PastExecutionRecorded = 1
	}
}

namespace Syteto.SqlScriptor.UI.MaintenanceRoutine
{
	public enum ScriptExecutionActionType
	{
		DoNothing = -1,						// = do nothing
		ExecuteScript = 0,					// = execute script
		UpdateVersionRecord = 1
	}
}
