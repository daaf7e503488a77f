/*
 * Recognises the COM cast failure from CompanyClass to ICompany during startup and offers an
 * automatic fix. SolutionAction renames the SM_OBS_DLL folder in the user's temp path to a
 * timestamped name, and TextToDisplayAfterAction then asks for a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SBO.AddonLogic.Model;
using SBO.Logging;

namespace SBO.AddonLogic.Model
{
    public class KnownErrorUnableToCastSapBobs : KnownError
    {
        public KnownErrorUnableToCastSapBobs()
        {
            ErrorToLookFor = new List<string>()
                                 {
                                     "Unable to cast COM object to type 'SAPbobsCOM.CompanyClass' to interface type 'SAPbobsCOM.ICompany'",
                                 };

            
            TextToDisplay = "Startup detected that it was unable to run '" + AddonData.AddonHumanName + "' due to a problem with the installed DI-API (" + ExceptionMessageKeyword + ")." + Environment.NewLine + Environment.NewLine + "Would you like the add-on to automatically try to fix this issue?";
            TextToDisplayAfterAction = "Error fix was tried. In order to continue, please restart the add-on. Should the error continue, then please check DI-API Installation (Install/Reinstall it) or contact your SAP partner";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.Startup };
            Type = KnownErrorType.Prompt;
        }

        public override bool SolutionAction()
        {
            try
            {
                // Only the user temp path is handled here, and the Windows temp folder is left
                // untouched.
                var tempFolder = Path.GetTempPath() + "\\SM_OBS_DLL";
                // A missing folder is not an error: nothing moves and true is returned.
                if (Directory.Exists(tempFolder))
                {
                    // The timestamp goes down to seconds, so a move at 17:45:03 gives a name
                    // ending in _17_45_03.
                    Directory.Move(tempFolder, tempFolder + "_old_" + DateTime.Now.ToString("yyyyMMdd_HH_mm_ss"));
                }
            }
            catch (Exception ex)
            {
                // The exception text is logged and false is returned, so the caller knows the
                // rename did not happen.
                Log.WriteDefaultLogEntry(string.Format("Could not autofix known issue: Resource Error: {0}", ex), LogEntryType.Error);
                return false;
            }
            
            return true;
        }
    }
}
