/*
 * Recognises the "Unable to set permission (0 - )" error during startup and shows a message box
 * saying that a client restart usually clears it.
 */
using System.Collections.Generic;
using SBO.AddonLogic.Model;

namespace SBO.AddonLogic.Model
{
    internal class KnownErrorUnableToSetPermission : KnownError
    {
        public KnownErrorUnableToSetPermission()
        {
            // Matches only this exact text, including the empty detail after "0 -".
            ErrorToLookFor = new List<string>() {   "Unable to set permission (0 - )"
                                                };

            TextToDisplay = Addon.AddonData.AddonHumanName + " has encountered a problem in your SAP Business One installation that prevent the add-on from running (Unable to set permission). This error is known to happen in rare situations during initial installation. Normally after a B1 Client restart the error goes away. Please contact you SAP partner if you see the again and again on the same system";

            ErrorSourcesToReactTo = new List<ErrorSource>() { ErrorSource.Startup };

            Type = KnownErrorType.MessageBox;
        }
    }
}
