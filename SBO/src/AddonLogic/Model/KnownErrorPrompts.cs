/*
 * Defines three known errors, two of them prompts that override SolutionAction. Each constructor
 * fills the base class fields: the texts to search for, the text to show, the error sources it
 * reacts to and whether the user gets a plain message box or a yes/no prompt. A prompt's
 * SolutionAction holds the repair to run, and its bool result reports whether that repair went
 * through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SBO.Businesslogic;
using SBO.Logging;

namespace SBO.AddonLogic.Model
{
    #region Reset Form Cached Data

    /// <summary>
    /// Handles stale per-user cached form data: either of two texts matches it, and its
    /// SolutionAction clears the cache folder.
    /// </summary>
    internal class KnownErrorFormCacheDataIssues : KnownError
    {
        public KnownErrorFormCacheDataIssues()
        {
            ErrorToLookFor = new List<string> { "Could not find Item with UID", "Error working with userdatasource" };
            TextToDisplay = @"" + Addon.AddonData.AddonHumanName + @" has encountered a problem with it's cached data." + Environment.NewLine+" Would you like the add-on to automatically try to fix this issue?";
            // Only prompts set this follow-up text, which is meant for display after
            // SolutionAction has run.
            TextToDisplayAfterAction = @"Error fix was successfull. In order to continue, close the troubled window and retry you last action. Should the error continue, then press no to previous prompt, take screenshot and contact your SAP partner";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.All };
            Type = KnownErrorType.Prompt;
        }

        /// <summary>
        /// Deletes every file in the user's cached data folder, but only while a UI connection
        /// exists; otherwise it just logs an error. It returns false only when an exception is
        /// thrown, for example when a file is locked, and true in every other case, including when
        /// there is no UI connection.
        /// </summary>
        public override bool SolutionAction()
        {
            try
            {
                if (Addon.AddonData.ConnectedToUi)
                {
                    //Delete the cached files
                    foreach (var filePath in Directory.GetFiles(Addon.AddonData.GetUserCachedDataFolder()))
                    {
                        // Subfolders are left alone, because Directory.GetFiles lists only the
                        // files at the top level of the folder.
                        File.Delete(filePath);
                    }

                    Log.WriteDefaultLogEntry("XML reset executed by user", LogEntryType.Information);
                }
                else
                {
                    Log.WriteDefaultLogEntry("Could not autofix known issue (No UI-API Connection)", LogEntryType.Error);
                }


            }
            catch (Exception ex)
            {
                // The full exception text, not just its message, goes into the log.
                Log.WriteDefaultLogEntry(string.Format("Could not autofix known issue: CouldNotFindItem: {0}", ex), LogEntryType.Error);
                return false;
            }

            return true;
        }
    }

    #endregion

    #region SldDIConnect
    /// <summary>
    /// Reacts only at startup to errors containing "-8037 - "; the prompt text carries the
    /// #EXCEPTION_MESSAGE# token for the caught error.
    /// </summary>
    internal class KnownErrorSldDiConnect : KnownError
    {
        public KnownErrorSldDiConnect()
        {
            ErrorToLookFor = new List<string> { "-8037 - " };
            TextToDisplay = "Startup detected that it was unable to start add-on '" + Addon.AddonData.AddonHumanName + @"' (#EXCEPTION_MESSAGE#)." + Environment.NewLine + Environment.NewLine +
                            "This is due to a misconfigured setup in regards to the license server. Please Press the 'Yes' button to get more information on how to fix this issue. " + Environment.NewLine +
                            @"If you already tried the fix from the yes button please press the 'No' button and contact your SAP Partner with the shown error. ";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.Startup };
            Type = KnownErrorType.Prompt;
        }

        /// <summary>
        /// Opens a fixed help page through ExternalLauncher.Run and always reports success, whether
        /// or not the page opened.
        /// </summary>
        public override bool SolutionAction()
        {
            ExternalLauncher.Run("http://www.addon-vendor.example/Link/SLD8037");
            return true;
        }
    }

    #endregion

    #region Error: Unable to connect with the specified username and or password

    /// <summary>
    /// A message-box error, so it overrides no SolutionAction and offers the user no repair.
    /// </summary>
    internal class KnownErrorUnableToConnectWithTheSpecifiedUsernameAndOrPassword : KnownError
    {
        public KnownErrorUnableToConnectWithTheSpecifiedUsernameAndOrPassword()
        {
            ErrorToLookFor = new List<string> { "Unable to connect with the specified username and or password" };
            TextToDisplay = @"" + Addon.AddonData.AddonHumanName + " encountered a connection issue " + Environment.NewLine +
                            @"(Unable to connect with the specified username and or password). " + Environment.NewLine + Environment.NewLine +
                            "This normally happens if you create a brand new database and just after creation install/start the add-on. " +
                            "Please try to restart the B1 Client. If this does not help then please contact you SAP Partner";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.All };
            Type = KnownErrorType.MessageBox;
        }
    }

    #endregion
}
