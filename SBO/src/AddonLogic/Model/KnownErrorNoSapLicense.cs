/*
 * Sets up a known error keyed on the bracketed code "[66000-84]" that reacts only at startup and
 * shows a message box telling the user to check the SAP Business One licence and licence server.
 */
using System.Collections.Generic;

namespace SBO.AddonLogic.Model
{
    public class KnownErrorNoSapLicense : KnownError
    {
        public KnownErrorNoSapLicense()
        {
            ErrorToLookFor = new List<string> { "[66000-84]" };
            TextToDisplay = @"" + Addon.AddonData.AddonHumanName + @" has encountered a problem in your SAP Business One installation that prevent the add-on from running (Connection string is not valid). Please verify that you have a valid SAP Business One License installed and that the SAP License Server is running.";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.Startup };
            Type = KnownErrorType.MessageBox;
        }
    }
}
