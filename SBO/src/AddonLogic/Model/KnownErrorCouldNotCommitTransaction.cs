/*
 * Recognises errors containing code -1116 from any source, but only on MS SQL databases, and
 * prompts the user. The text warns about the transaction notification stored procedure.
 */
using System;
using System.Collections.Generic;
using SBO.AddonLogic.Model;
using SBO.Businesslogic;

namespace SBO.AddonLogic.Model {
    public class KnownErrorCouldNotCommitTransaction : KnownError {
        public KnownErrorCouldNotCommitTransaction() {
            ErrorToLookFor = new List<string> { "-1116" };
            TextToDisplay = "The Add-on '" + AddonData.AddonHumanName + "' detected a known issue (" + ExceptionMessageKeyword + ")." + Environment.NewLine +
                            "This error is most likely due to an incorrect usage of the SAP SBO_SP_TransactionNotification Stored Procedure. " + Environment.NewLine +
                            "Press the 'Yes' button to get more information on this issue, or press 'No' to get the detailed error and contact your SAP Partner with the shown error. ";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.All };
            Type = KnownErrorType.Prompt;
            DatabaseSourceToReactTo = DatabaseSourceToReactTo.MsSql;
        }

        /// <summary>
        /// Opens a fixed help page through ExternalLauncher and always returns true.
        /// </summary>
        public override bool SolutionAction() {
            ExternalLauncher.Run("http://www.elderix-it.example/Link/SboSpTransactionNotificationProblem");
            return true;
        }
    }
}
