/*
 * Base class for an error the add-on can recognise. It holds text fragments to look for in the
 * message and stack trace, the text to show, the kind of reaction and the error sources it applies
 * to. Subclasses fill these through the protected setters in their constructors and may override
 * SolutionAction.
 */
using System.Collections.Generic;

namespace SBO.AddonLogic.Model
{
    public abstract class KnownError
    {
        /// <summary>
        /// Placeholder that subclasses put into TextToDisplay at the spot where the exception
        /// message belongs.
        /// </summary>
        internal const string ExceptionMessageKeyword = "#EXCEPTION_MESSAGE#";
        internal const string AddonHumanName = "#ADDON_NAME#";

        protected static AddonData AddonData { get { return Addon.AddonData; } }

        public List<string> ErrorToLookFor { get; protected set; }

        public List<string> StackTraceToLookFor { get; protected set; }

        public string TextToDisplay { get; protected set; }

        public KnownErrorType Type { get; protected set; }

        public string SolutionUrl { get; protected set; }

        public List<ErrorSource> ErrorSourcesToReactTo { get; protected set; }

        public DatabaseSourceToReactTo DatabaseSourceToReactTo { get; protected set; }

        public string TextToDisplayAfterAction { get; protected set; }

        /// <summary>
        /// By default it does nothing and reports success.
        /// </summary>
        public virtual bool SolutionAction()
        {
            return true;
        }
    }
}
