/*
 * Recognises the failed static initialisation of SBO.DI.Connection during startup, in English or
 * Dutch text. It offers to rename the SM_OBS_DLL folder in the user's temp path to a timestamped
 * name.
 */
using System.Collections.Generic;
using SBO.AddonLogic.Model;

namespace SBO.AddonLogic.Model {
    internal class KnownErrorTheTypeInitializerThrewAnException : KnownError {
        public KnownErrorTheTypeInitializerThrewAnException() {
            // Two language versions of the same message, so that a Dutch client is matched as
            // well.
            ErrorToLookFor = new List<string>() { "The type initializer for 'SBO.DI.Connection' threw an exception",
                                                  "De type-initialisatiefunctie voor SBO.DI.Connection heeft een uitzondering veroorzaakt" };

            TextToDisplay = AddonData.AddonHumanName + " has encountered a problem in your SAP Business One installation that prevent the add-on from running (The type initializer for 'SBO.DI.Connection' threw an exception). Would you like the add-on to automatically fix this issue?";
            SolutionUrl = "http://www.elderix-it.example/Link/TheTypeInitializerError";
            // Afterwards the user is told to restart, and to reinstall the DI-API if the error
            // comes back.
            TextToDisplayAfterAction = "Error fix was successfull. In order to continue, please restart the add-on. Should the error continue, then please try to reinstall the DI-API on the machine.";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.Startup };
            Type = KnownErrorType.Prompt;
        }

        public override bool SolutionAction() {
            try {
                var tempFolder = System.IO.Path.GetTempPath() + "\\SM_OBS_DLL";
                // If the folder is missing, nothing is renamed and the result is still true.
                if (System.IO.Directory.Exists(tempFolder)) {
                    // For example, a run at 08:15:42 renames the folder to SM_OBS_DLL_old_
                    // followed by the date and _08_15_42.
                    System.IO.Directory.Move(tempFolder, tempFolder + "_old_" + System.DateTime.Now.ToString("yyyyMMdd_HH_mm_ss"));
                }
            }
            catch (System.Exception ex) {
                // The full exception is logged, and false tells the caller that the folder could
                // not be moved.
                SBO.Logging.Log.WriteDefaultLogEntry(string.Format("Could not autofix known issue: The type initializer for 'SBO.DI.Connection' threw an exception: {0}", ex), SBO.Logging.LogEntryType.Error);
                return false;
            }
            return true;
        }
    }
}
