/*
 * A known error whose patterns, text, sources, reaction type and action all come from the caller
 * instead of being fixed in code.
 */
using System.Collections.Generic;
using SBO.AddonLogic.Model;
using SBO.Businesslogic;

namespace SBO.AddonLogic.Model {
    internal class KnownErrorOnline : KnownError {
        private readonly string _solutionAction;

        public KnownErrorOnline(List<string> errorsToLookFor, List<string> stackTracesToLookFor, string textToDisplay, List<ErrorSource> errorSourcesToReactTo, KnownErrorType type, string solutionAction) {
            ErrorToLookFor = errorsToLookFor;
            StackTraceToLookFor = stackTracesToLookFor;
            TextToDisplay = textToDisplay;
            ErrorSourcesToReactTo = errorSourcesToReactTo;
            Type = type;
            _solutionAction = solutionAction;
        }

        /// <summary>
        /// Runs the stored action through ExternalLauncher only when it is not null or empty. It
        /// returns true in both cases, so an empty action still counts as success.
        /// </summary>
        public override bool SolutionAction() {
            if (!string.IsNullOrEmpty(_solutionAction)) {
                ExternalLauncher.Run(_solutionAction);
            }
            return true;
        }
    }
}
