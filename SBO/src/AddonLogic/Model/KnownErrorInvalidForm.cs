/*
 * Recognises "Invalid Form" errors from any source and marks them to be ignored. Its display text
 * keeps the exception message placeholder.
 */
using System.Collections.Generic;
using SBO.AddonLogic.Model;

namespace SBO.AddonLogic.Model {
    internal class KnownErrorInvalidForm : KnownError {
        public KnownErrorInvalidForm() {
            ErrorToLookFor = new List<string> { "Form - Invalid Form" };
            TextToDisplay = string.Format("Invalid form error: {0}", ExceptionMessageKeyword);
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.All };
            Type = KnownErrorType.Ignore;
        }
    }
}
