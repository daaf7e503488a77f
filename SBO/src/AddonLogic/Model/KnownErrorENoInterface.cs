/*
 * Recognises the COM E_NOINTERFACE failure from any source. It shows a message box telling the
 * user to install or reinstall the DI-API, and it keeps the default SolutionAction.
 */
using System.Collections.Generic;
using SBO.AddonLogic.Model;

namespace SBO.AddonLogic.Model {
    public class KnownErrorENoInterface : KnownError {
        public KnownErrorENoInterface() {
            ErrorToLookFor = new List<string> { "HRESULT: 0x80004002 (E_NOINTERFACE)" };
            // Reads AddonData.AddonHumanName when the object is constructed, so the name must
            // already be set by then.
            TextToDisplay = AddonData.AddonHumanName + " has encountered a problem in your SAP Business One installation that prevent the add-on from running (HRESULT: 0x80004002 (E_NOINTERFACE)). This is most likely due to the DI-API is not installed or currupt. Please try to install/reinstall DI-API and try again";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.All };
            Type = KnownErrorType.MessageBox;
        }
    }
}
