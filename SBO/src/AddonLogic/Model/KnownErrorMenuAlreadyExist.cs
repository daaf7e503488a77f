/*
 * Recognises the "menu already exists" error, only during startup, and reports it as a status bar
 * warning rather than an error dialog.
 */
using System.Collections.Generic;
using SBO.AddonLogic.Model;

namespace SBO.AddonLogic.Model
{
    public class KnownErrorMenuAlreadyExist : KnownError
    {
        public KnownErrorMenuAlreadyExist()
        {
            // The first entry uses an en dash and one space before the bracket, and the second
            // uses a hyphen and two spaces, so both spellings are listed.
            ErrorToLookFor = new List<string>() { "Menu – Already exists [66000-68]",
                                                  "Menu - Already exists  [66000-68]"
                                                };
            TextToDisplay = string.Format("Menu – Already exists: {0}", ExceptionMessageKeyword);
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.Startup };
            Type = KnownErrorType.StatusbarWarning;
        }
    }
}
