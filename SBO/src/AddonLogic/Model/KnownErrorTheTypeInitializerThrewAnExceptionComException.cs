/*
 * Recognises the startup failure of SBO.DI.Connection when a COMException is its inner cause,
 * which the text puts down to a missing DI-API registration.
 */
using System.Collections.Generic;
using SBO.AddonLogic.Model;

namespace SBO.AddonLogic.Model {
    internal class KnownErrorTheTypeInitializerThrewAnExceptionComException : KnownError {
        public KnownErrorTheTypeInitializerThrewAnExceptionComException() {
            ErrorToLookFor = new List<string>() { "The type initializer for 'SBO.DI.Connection' threw an exception. ---> System.Runtime.InteropServices.COMException" };
            // The prompt offers "yes" to read more and "no" for the detailed error.
            TextToDisplay = Addon.AddonData.AddonHumanName + " has encountered a problem in your SAP Business One installation that prevent the add-on from running (The type initializer for 'SBO.DI.Connection' threw an exception (COM Exception)). This is likely due to a missing DI-API registration. Press yes to read more or no for a more detailed error message?";
            ErrorSourcesToReactTo = new List<ErrorSource>() { ErrorSource.Startup };
            Type = KnownErrorType.Prompt;
        }

        /// <summary>
        /// Opens a fixed help page through ExternalLauncher and always returns true.
        /// </summary>
        public override bool SolutionAction() {
            Businesslogic.ExternalLauncher.Run("http://www.elderix-it.example/Link/TheTypeInitializerError");
            return true;
        }
    }
}
