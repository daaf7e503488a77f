/*
 * Defines a catalogue entry for failing to create the user-defined tables and fields. It reacts to
 * every error source and shows a message box. The base SolutionAction, which returns true, is
 * inherited, and no SolutionUrl or after-action text is set.
 */
using System.Collections.Generic;
using SBO.AddonLogic.Model;

namespace SBO.AddonLogic.Model {
    /// <summary>
    /// Reacts to the metadata-creation ref-count error from any source. Restarting clears it, so it
    /// only shows a message box.
    /// </summary>
    internal class KnownErrorRefCountForThisObjectIsHigherThenZero : KnownError {
        public KnownErrorRefCountForThisObjectIsHigherThenZero() {
            ErrorToLookFor = new List<string>() { "Ref count for this object is higher then 0" };
            // The add-on name is read from AddonData twice while the text is built. The message
            // closes with ExceptionMessageKeyword in parentheses, kept as literal placeholder
            // text.
            TextToDisplay = "Startup detected that it was unable to add the required userdefined tables and fields needed for add-on '" + AddonData.AddonHumanName + "'." + System.Environment.NewLine
                            + "This error can happen in rare situations during extreme workloads. It can only happen when new metadata are being created (first time installation or activation of and previously inactivated module). Restart the add-on and the problem should disappear (on very slow machines this error can happen 3-4 times in a row)." + System.Environment.NewLine
                            + "In some cases, other add-ons running at the same time can be the cause of this. If restart does not help, then stop all other addons, start '" + AddonData.AddonHumanName + "' and let it create its data. Once complete you can run the other add-ons as before. " + System.Environment.NewLine
                            + "(" + ExceptionMessageKeyword + ")";

            // ErrorSource.All is used even though the text opens with "Startup detected", so the
            // wording does not limit which sources this entry reacts to.
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.All };
            Type = KnownErrorType.MessageBox;
        }
    }
}
