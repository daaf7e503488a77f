/*
 * Recognises the startup failure of SBO.DI.Connection when a FileNotFoundException is its inner
 * cause.
 */
using System.Collections.Generic;
using SBO.AddonLogic.Model;

namespace SBO.AddonLogic.Model
{
    internal class KnownErrorTheTypeInitializerThrewAnExceptionNotFound : KnownError
    {
        public KnownErrorTheTypeInitializerThrewAnExceptionNotFound()
        {
            ErrorToLookFor = new List<string>() { "The type initializer for 'SBO.DI.Connection' threw an exception. ---> System.IO.FileNotFoundException" };
            // Shown as a plain message box with no action, telling the user to install or
            // reinstall the DI-API.
            TextToDisplay = Addon.AddonData.AddonHumanName + " has encountered a problem in your SAP Business One installation that prevent the add-on from running (The type initializer for 'SBO.DI.Connection' threw an exception (FileNotFoundException)). This is most likely due to the DI-API is not installed or currupt. Please try to install/reinstall DI-API and try again?";
            ErrorSourcesToReactTo = new List<ErrorSource>() { ErrorSource.Startup };
            Type = KnownErrorType.MessageBox;
        }
    }
}
