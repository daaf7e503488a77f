/*
 * Recognises the -8006 resource error during startup and offers an automatic fix. SolutionAction
 * renames the SM_OBS_DLL folder in the user's temp path and then the one under C:\Windows\Temp,
 * adding a timestamp suffix to each. Only a failure on the user temp folder makes the result
 * false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SBO.AddonLogic.Model;
using SBO.Logging;

namespace SBO.AddonLogic.Model {
    internal class KnownErrorResourceError : KnownError {
        public KnownErrorResourceError() {
            ErrorToLookFor = new List<string>() { "-8006 - Resource Error" };
            TextToDisplay = AddonData.AddonHumanName + " has encountered a problem in your SAP Business One installation that prevent the add-on from running (Resource Error). Would you like the add-on to automatically fix this issue?";
            SolutionUrl = "http://www.elderix-it.example/Link/ResourceError";
            TextToDisplayAfterAction = "Error fix was successfull. In order to continue, please restart the add-on. Should the error continue, then please contact your SAP partner";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.Startup };
            Type = KnownErrorType.Prompt;
        }

        public override bool SolutionAction() {
            try {
                // Nothing happens here when the folder is missing, and the code goes on to the
                // Windows temp folder.
                var tempFolder = Path.GetTempPath() + "\\SM_OBS_DLL";
                if (Directory.Exists(tempFolder)) {
                    Directory.Move(tempFolder, tempFolder + "_old_" + DateTime.Now.ToString("yyyyMMdd_HH_mm_ss"));
                }
                // Late versions of B1 uses the temp folder from the windows default windows\temp folder
                try {
                    // Checked whether or not the user temp folder existed, because both locations
                    // may hold the folder.
                    if (Directory.Exists("C:\\Windows\\Temp\\SM_OBS_DLL")) {
                        // A move at 09:30:00 gives a name ending in _old_ followed by the date and
                        // _09_30_00.
                        Directory.Move("C:\\Windows\\Temp\\SM_OBS_DLL", "C:\\Windows\\Temp\\SM_OBS_DLL_old_" + DateTime.Now.ToString("yyyyMMdd_HH_mm_ss"));
                    }
                }
                catch (Exception ex) {
                    // Logged but swallowed, so a failure here still leads to a return value of
                    // true.
                    Log.WriteDefaultLogEntry(string.Format("Could not autofix known issue (Windows temp folder): Resource Error: {0}", ex), LogEntryType.Error);
                } // Continue anyway
            }
            catch (Exception ex) {
                // Reached only when the user temp folder step throws. The caller gets false and
                // the Windows temp folder step is never tried.
                Log.WriteDefaultLogEntry(string.Format("Could not autofix known issue: Resource Error: {0}", ex), LogEntryType.Error);
                return false;
            }

            return true;
        }
    }
}
