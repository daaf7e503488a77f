using System.Collections.Generic;
using SBO.AddonLogic.Model;

namespace SBO.AddonLogic.Model {
    /// <summary>
    /// Matches the expired-password text only when the stack trace shows the failure came from
    /// SBO.DI.Connection.Connect during startup.
    /// </summary>
    public class KnownErrorPasswordExpired : KnownError {
        public KnownErrorPasswordExpired() {
            ErrorToLookFor = new List<string> { "Password has expired" };
            TextToDisplay = "SAP reported that your password has expired. If you are using windows domain login please have your administrator renew or change your SAP Business One password. [Error: -8025 - Password has expired]";
            // Restricts the match to the connect call, so the same text raised elsewhere falls
            // through to the general error path.
            StackTraceToLookFor = new List<string> { "SBO.DI.Connection.Connect" };
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.Startup };
            Type = KnownErrorType.MessageBox;
        }
    }
}
