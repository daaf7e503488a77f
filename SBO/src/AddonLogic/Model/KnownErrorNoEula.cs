/*
 * Sets up a known error with two search texts, one English and one French, for an unsigned licence
 * agreement; it reacts only at startup and shows a message box built from AddonHumanName.
 */
using System.Collections.Generic;

namespace SBO.AddonLogic.Model
{
    public class KnownErrorNoEula : KnownError
    {
        public KnownErrorNoEula()
        {
            ErrorToLookFor = new List<string> { "(EULA)", "signez le contrat de licence" };
            TextToDisplay = @"" + Addon.AddonData.AddonHumanName + @" has encountered that you have not yet signed the SAP EULA and this prevent the add-on from running. Please log on to SAP Business One and sign end user licence agreement";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.Startup };
            Type = KnownErrorType.MessageBox;
        }
    }
}
