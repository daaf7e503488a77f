/*
 * Defines a catalogue entry for failures to extract DLLs from the cab file. It lists three
 * wordings of that failure, reacts only to the Startup error source and shows a message box.
 * SolutionAction is not overridden, so the base method returning true applies.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SBO.AddonLogic.Model;

namespace SBO.AddonLogic.Model {
    /// <summary>
    /// Startup message box for failures extracting DLLs from the cab file. The three patterns cover
    /// the different wordings of that failure.
    /// </summary>
    internal class KnownErrorErrorExtractingDllFromCab : KnownError {
        public KnownErrorErrorExtractingDllFromCab() {
            ErrorToLookFor = new List<string>() { "-112 - Error extracting from cab", "Error extracting dll from cab", "Failed to Extract OBServer.dll from CAB File" };

            // The add-on name is read from AddonData when the object is built.
            // ExceptionMessageKeyword is appended last, inside parentheses, as literal placeholder
            // text.
            TextToDisplay = "Startup detected a known issue that that prevented '" + AddonData.AddonHumanName + "' from running." + System.Environment.NewLine
                            + System.Environment.NewLine + "This of often an indication that there is not enough memory space in the disk where the temp folder is saved on, so please check this."
                            + System.Environment.NewLine + System.Environment.NewLine + "Alternative there can be a corruption in the SBO-COMMON Database or a problem with the temp-path definition. Please see SAP Note 770557 for more information "
                            + System.Environment.NewLine + System.Environment.NewLine + "(" + ExceptionMessageKeyword + ")";

            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.Startup };
            Type = KnownErrorType.MessageBox;
            // SolutionUrl is set, but no TextToDisplayAfterAction is set for this entry.
            SolutionUrl = "http://www.elderix-it.example/Link/FailedToExtractFromCab";
        }
    }
}
