/*
 * Creates, on App.Database, whichever of the modules version table and the module check stored
 * procedure is absent, and returns true if no step throws. Any exception is caught, its message
 * goes into ErrorMessageText, and the method returns false.
 */
using System;

namespace Syteto.SqlScriptor.UI.DatabaseNow {
    public class MakingDatabaseStandardized_ : UIControllerBase {
        public bool FixIt()  {
            try {
                if (!App.Database.IsModulesVersionTablePresent) {
                    App.Database.CreateModulesVersionTable();
                }
                if (!App.Database.IsModuleCheckStoredProcedurePresent) {
                    App.Database.CreateModuleCheckStoredProcedure();
                }
                return true;
            }  catch (Exception e) {
                this.ErrorMessageText = String.Format("Failed to created missing table [DBModuleVersion].\nError: {0}", e.Message);
            }
            return false;
        }
    }
}
