/*
 * Recognises the protected memory access error from any source and asks whether to try an
 * automatic fix. SolutionAction moves the SM_OBS_DLL folder under the user's temp path aside by
 * renaming it with a timestamp, instead of deleting it. A failure is logged and reported as false,
 * and afterwards TextToDisplayAfterAction asks for a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SBO.AddonLogic.Model;
using SBO.Logging;

namespace SBO.AddonLogic.Model
{
    internal class KnownErrorProtectedMemory : KnownError
    {
        public KnownErrorProtectedMemory()
        {
            ErrorToLookFor = new List<string>()
                                 {
                                     "Attempted to read or write protected memory. This is often an indication that other memory is corrupt.",
                                 };

            
            TextToDisplay = Addon.AddonData.AddonHumanName + " has encountered a problem in your SAP Business One installation that prevent the add-on from working correctly (Attempted to read or write protected memory). Would you like the add-on to automatically try to fix this issue?";
            SolutionUrl = "http://www.elderix-it.example/Link/AttemptedToReadOrWriteProtectedMemory";
            TextToDisplayAfterAction = "Error fix was tried. In order to continue, please restart the add-on. Should the error continue, then please contact your SAP partner";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.All };
            Type = KnownErrorType.Prompt;
        }

        public override bool SolutionAction()
        {
            try
            {
                var tempFolder = Path.GetTempPath() + "\\SM_OBS_DLL";
                // If the folder does not exist, nothing is moved and the method still returns
                // true.
                if (Directory.Exists(tempFolder))
                {
                    // The suffix is the date and time down to the second, so a move at 14:05:09
                    // gives a name ending in _14_05_09.
                    Directory.Move(tempFolder, tempFolder + "_old_" + DateTime.Now.ToString("yyyyMMdd_HH_mm_ss"));
                }
            }
            catch (Exception ex)
            {
                // Any exception from the check or the move is logged in full, and false tells the
                // caller that the fix did not happen.
                Log.WriteDefaultLogEntry(String.Format("Could not autofix known issue: Attempted to read or write protected memory: {0}", ex),
                                         LogEntryType.Error);
                return false;
            }
            return true;
        }
    }
}
