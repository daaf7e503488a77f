/*
 * Sets up a known error keyed on the modal-form text with its bracketed code; it reacts to every
 * error source and shows a message box, built from AddonHumanName, asking the user to close open
 * modal forms.
 */
using System.Collections.Generic;

namespace SBO.AddonLogic.Model
{
    public class KnownErrorModalForm : KnownError
    {
        public KnownErrorModalForm()
        {
            ErrorToLookFor = new List<string> { "Form - Modal form is currently active  [66000-92]" };
            TextToDisplay = @"" + Addon.AddonData.AddonHumanName + @" has encountered a problem in showing one of it's windows. This due to a SAP SDK limitation when a modal form is shown (Messagebox, Prompt, etc.). Please close any modal forms and try again";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.All };
            Type = KnownErrorType.MessageBox;
        }
    }
}
