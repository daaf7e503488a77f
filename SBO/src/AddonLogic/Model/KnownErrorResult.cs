/*
 * Describes how an exception was handled by the known-error check: whether it matched, whether the
 * usual error form should still be shown, a solution URL, and whether to write to the event log.
 * The setters are protected internal, so code in the same assembly can change the result after it
 * is built.
 */
namespace SBO.AddonLogic.Model {
    /// <summary>
    ///     A Knows Error result
    /// </summary>
    internal class KnownErrorResult {
        public KnownErrorResult(bool wasKnownError, bool shouldDisplayErrorForm, string solutionUrl, bool shouldLogToEventLog) {
            WasKnownError = wasKnownError;
            ShouldDisplayErrorForm = shouldDisplayErrorForm;
            SolutionUrl = solutionUrl;
            ShouldLogToEventLog = shouldLogToEventLog;
        }

        public bool WasKnownError { get; protected internal set; }

        public bool ShouldDisplayErrorForm { get; protected internal set; }

        public string SolutionUrl { get; protected internal set; }

        public bool ShouldLogToEventLog { get; protected internal set; }
    }
}
