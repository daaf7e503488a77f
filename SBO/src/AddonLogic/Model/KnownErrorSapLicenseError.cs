/*
 * Recognises licence server and naming service failures during startup and prompts the user. The
 * text blames a faulty b1-local-machine.xml, or a firewall or antivirus program.
 */
using System;
using System.Collections.Generic;
using SBO.Businesslogic;

namespace SBO.AddonLogic.Model {
    internal class KnownErrorSapLicenseError : KnownError {
        public KnownErrorSapLicenseError() {
            // Several entries are the same message in other client languages. The trailing space
            // in "-131 - " ties that code to the separator that follows it.
            ErrorToLookFor = new List<string>() { "-131 - ",
                                                    "TAO NT Naming parou",
                                                    "TAO NT Naming Service",
                                                    "TAO NT naamservice",
                                                    "100000003 - Unknown user",
                                                    "100000003 - Onbekende gebruiker",
                                                    "-126 - Invalid license server address; make sure the DI configuration file (b1-local-machine.xml) exists and is valid"
                                                };

            // Puts ExceptionMessageKeyword in brackets after the add-on name, and adds blank lines
            // between paragraphs for the prompt dialog.
            TextToDisplay = "Startup detected that it was unable to start add-on '" + Addon.AddonData.AddonHumanName + "' (" + ExceptionMessageKeyword + ")." + Environment.NewLine + Environment.NewLine + "This is due to a known SDK upgrade bug where there are incorrect information in the file 'b1-local-machine.xml' in DI API Directory. " + Environment.NewLine + Environment.NewLine + "Alternative if the b1-local-machine.xml file seem OK it can be caused by Firewalls and/or Antivirus programs not allowing the program to contact the license server. " + Environment.NewLine + "Please Press the 'Yes' button to get more information on how to fix this issue. " + Environment.NewLine + "If you already tried the fix from the yes button please press the 'No' button and contact your SAP Partner with the shown error. ";

            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.Startup };
            Type = KnownErrorType.Prompt;
        }

        /// <summary>
        /// Opens a fixed help page and always returns true. No TextToDisplayAfterAction is set for
        /// this error.
        /// </summary>
        public override bool SolutionAction() {
            ExternalLauncher.Run("http://www.elderix-it.example/Link/131TAO");
            return true;
        }
    }
}
