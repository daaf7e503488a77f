/*
 * Defines a catalogue entry for an unknown-session failure at startup, shown as a message box with
 * no automatic fix. It inherits the base SolutionAction and sets no SolutionUrl or after-action
 * text.
 */
using System;
using System.Collections.Generic;

namespace SBO.AddonLogic.Model
{
    /// <summary>
    /// Startup message box for the unknown-session code 100000004. The bare number matches any
    /// message that contains it.
    /// </summary>
    public class KnownErrorUnknownSession : KnownError
    {
        public KnownErrorUnknownSession()
        {
            // A bare number is the only pattern, with no surrounding wording.
            ErrorToLookFor = new List<string>
                                 {
                                     "100000004"
                                 };
            // The text ends with ExceptionMessageKeyword in parentheses; the string itself does no
            // substitution.
            TextToDisplay = "Startup detected that it was unable to run '" + AddonData.AddonHumanName + "' (Unknown session)." + Environment.NewLine +
                            "This of often an error that follows after another startup error and user has tried to restart the add-on directly from the client. The problem lies in the SAP License server is not ready for a new connection. Please shut down the SAP Business One Client and start it again. If there is any errors prior to this please contact your SAP Partner with that error. " + Environment.NewLine +
                            "(" + ExceptionMessageKeyword + ")";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.Startup };
            Type = KnownErrorType.MessageBox;
        }

    }
}
