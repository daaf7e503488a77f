/*
 * Sets up a known error keyed on the text "Database server type not supported" that reacts only to
 * the Startup error source and is shown as a message box asking the user to restart the add-on.
 */
using System.Collections.Generic;

namespace SBO.AddonLogic.Model
{
    public class KnownErrorDatabaseserverTypeNotSupported : KnownError
    {
        public KnownErrorDatabaseserverTypeNotSupported()
        {
            ErrorToLookFor = new List<string> { "Database server type not supported" };
            TextToDisplay = @"SAP is currently unable to accept new add-on connections. The add-on will now close. Please start the add-on again manually. [Error: Database server type not supported]";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.Startup };
            Type = KnownErrorType.MessageBox;
        }
    }
}
