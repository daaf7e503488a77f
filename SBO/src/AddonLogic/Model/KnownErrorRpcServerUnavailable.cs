/*
 * Recognises "The RPC server is unavailable" from any source and shows a message box that suggests
 * restarting the client. The default SolutionAction is kept.
 */
using System.Collections.Generic;
using SBO.AddonLogic.Model;

namespace SBO.AddonLogic.Model {
    public class KnownErrorRpcServerUnavailable : KnownError {
        public KnownErrorRpcServerUnavailable() {
            ErrorToLookFor = new List<string> { "The RPC server is unavailable" };
            TextToDisplay = AddonData.AddonHumanName + " has encountered a problem with the RPC Server connection (The RPC server is unavailable). This can happen in rare cases and normally a restart of the B1 Client fixes this.";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.All };
            Type = KnownErrorType.MessageBox;
        }
    }
}
