/*
 * Recognises a null submenu error, together with a stack trace fragment from the menu item code,
 * for any source. It is marked Ignore, and its text asks users to send a screenshot to support.
 */
using System.Collections.Generic;
using SBO.AddonLogic.Model;

namespace SBO.AddonLogic.Model {
    public class KnownErrorSubMenuNull : KnownError {
        public KnownErrorSubMenuNull() {
            ErrorToLookFor = new List<string> { "SubMenu returned value null" };
            StackTraceToLookFor = new List<string> { "SBO.UI.B1MenuItem.GetInnerSubMenus()" };
            TextToDisplay = "There was some issues displaying Elderix right-click menuitems. Please take a screenshot of the entire B1 Client and send it to support@elderix-it.example for further study";
            ErrorSourcesToReactTo = new List<ErrorSource> {
                ErrorSource.All
            };
            Type = KnownErrorType.Ignore;
        }
    }
}
