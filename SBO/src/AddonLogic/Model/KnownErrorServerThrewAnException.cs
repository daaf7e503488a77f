/*
 * Recognises the RPC_E_SERVERFAULT COM error from any source and prompts the user to read more
 * about it.
 */
using System.Collections.Generic;
using SBO.AddonLogic.Model;
using SBO.Businesslogic;

namespace SBO.AddonLogic.Model
{
    public class KnownErrorServerThrewAnException : KnownError
    {
        public KnownErrorServerThrewAnException()
        {
            ErrorToLookFor = new List<string>() { "HRESULT: 0X80010105 (RPC_E_SERVERFAULT)" };

            TextToDisplay = AddonData.AddonHumanName + " has encountered a problem in your SAP Business One that prevent the add-on from running correctly (The server threw an exception). Press yes to read more about the error or no to see the technical error";
            SolutionUrl = "http://www.elderix-it.example/Link/ServerThrewAnException";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.All };
            Type = KnownErrorType.Prompt;
        }

        public override bool SolutionAction()
        {
            // Opens the SolutionUrl set in the constructor, so that one value decides both the
            // reported URL and the page that is opened.
            ExternalLauncher.Run(SolutionUrl);
            return true;
        }
    }
}
