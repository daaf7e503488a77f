/*
 * Sets up a known error keyed on the missing-permission text; it reacts to every error source and
 * shows a message box, built at construction from AddonHumanName, asking the user to log in as a
 * super-user.
 */
using System.Collections.Generic;

namespace SBO.AddonLogic.Model
{
    public class KnownErrorLoggedInUserDoNotHavePermission : KnownError
    {
        public KnownErrorLoggedInUserDoNotHavePermission()
        {
            ErrorToLookFor = new List<string> { "The logged-on user does not have permission to use this object" };
            TextToDisplay = @"" + Addon.AddonData.AddonHumanName + @" has encountered a problem because you user do not have the needed permissions to excute the operation. Please log in with a super-user and try again";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.All };
            Type = KnownErrorType.MessageBox;
        }
    }
}
