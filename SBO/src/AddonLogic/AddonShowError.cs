using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using SBO.AddonLogic.Model;
using SBO.AddonLogic.View;
using SBO.Logging;
using SBO.UI;

namespace SBO.AddonLogic
{
    public static partial class Addon
    {
        /// <summary>
        /// Shows an error to the user: a known error reacts as its entry says (ignore, status bar, message box, or a
        /// prompt whose Yes runs the entry's fix); an unknown error, or No, opens the detailed error form. Errors are
        /// logged; without a UI connection they are only logged. Never throws.
        /// </summary>
        public static void ShowError(Exception ex)
        {
            try
            {
                if (AddonData == null || !AddonData.ConnectedToUi)
                {
                    Log.WriteDefaultLogEntry(ex.ToString(), LogEntryType.Error);
                    return;
                }
                var result = ReactToKnownError(ex, _starting ? ErrorSource.Startup : ErrorSource.All);
                if (result.ShouldLogToEventLog)
                    Log.WriteDefaultLogEntry(ex.ToString(), result.WasKnownError ? LogEntryType.Warning : LogEntryType.Error);
                if (result.ShouldDisplayErrorForm)
                    new InternalErrorForm(AddonData, ex);
            }
            catch (Exception inner)
            {
                Log.WriteDefaultLogEntry("Could not show the error: " + inner + Environment.NewLine + ex, LogEntryType.Error);
            }
        }

        private static KnownErrorResult ReactToKnownError(Exception ex, ErrorSource source)
        {
            var knownError = FindKnownError(ex, source);
            if (knownError == null)
                return new KnownErrorResult(false, true, null, true);
            var showErrorForm = false;
            switch (knownError.Type)
            {
                case KnownErrorType.Ignore:
                    return new KnownErrorResult(true, false, knownError.SolutionUrl, false);
                case KnownErrorType.StatusbarWarning:
                    Notification.StatusbarWarning(FillIn(knownError.TextToDisplay, ex));
                    break;
                case KnownErrorType.MessageBox:
                    SBO.UI.Connection.SboApplication.MessageBox(FillIn(knownError.TextToDisplay, ex), 1, "Ok", "", "");
                    break;
                case KnownErrorType.Prompt:
                    if (SBO.UI.Connection.SboApplication.MessageBox(FillIn(knownError.TextToDisplay, ex), 1, "Yes", "No", "") != 1)
                        showErrorForm = true;
                    else if (!knownError.SolutionAction())
                        showErrorForm = true;
                    else if (!string.IsNullOrEmpty(knownError.TextToDisplayAfterAction))
                        SBO.UI.Connection.SboApplication.MessageBox(FillIn(knownError.TextToDisplayAfterAction, ex), 1, "Ok", "", "");
                    break;
            }
            return new KnownErrorResult(true, showErrorForm, knownError.SolutionUrl, true);
        }

        /// <summary>
        /// The entry whose matched text is longest wins, so a specific entry beats a general one that it contains.
        /// Texts are matched ordinally in ex.ToString(); stack-trace texts in the stack traces of ex and its inner
        /// exceptions, spaces ignored (Mono writes "Method ()").
        /// </summary>
        private static KnownError FindKnownError(Exception ex, ErrorSource source)
        {
            var text = ex.ToString();
            var stackTrace = new StringBuilder();
            for (var current = ex; current != null; current = current.InnerException)
                stackTrace.Append(current.StackTrace);
            var trace = stackTrace.ToString().Replace(" ", string.Empty);
            return GetKnownErrors()
                .Where(x => x.ErrorToLookFor != null && x.ErrorSourcesToReactTo != null
                            && (x.ErrorSourcesToReactTo.Contains(ErrorSource.All) || x.ErrorSourcesToReactTo.Contains(source))
                            && (x.DatabaseSourceToReactTo != DatabaseSourceToReactTo.MsSql || !IsHanaConnection)
                            && (x.StackTraceToLookFor == null || x.StackTraceToLookFor.Count == 0
                                || x.StackTraceToLookFor.Any(y => trace.Contains(y.Replace(" ", string.Empty)))))
                .Select(x => new { KnownError = x, Length = x.ErrorToLookFor.Where(y => !string.IsNullOrEmpty(y) && text.Contains(y)).Select(y => y.Length).DefaultIfEmpty(0).Max() })
                .Where(x => x.Length > 0)
                .OrderByDescending(x => x.Length)
                .Select(x => x.KnownError)
                .FirstOrDefault();
        }

        /// <summary>
        /// One instance of every KnownError class with a parameterless constructor; an entry whose constructor fails is left out.
        /// </summary>
        private static IEnumerable<KnownError> GetKnownErrors()
        {
            foreach (var type in SboAssembly.GetTypes().Where(x => x.IsSubclassOf(typeof(KnownError)) && !x.IsAbstract
                         && x.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null))
            {
                KnownError knownError = null;
                try
                {
                    knownError = (KnownError)Activator.CreateInstance(type, true);
                }
                catch (Exception)
                {
                }
                if (knownError != null)
                    yield return knownError;
            }
        }

        private static string FillIn(string text, Exception ex)
        {
            return (text ?? string.Empty).Replace(KnownError.ExceptionMessageKeyword, ex.Message)
                .Replace(KnownError.AddonHumanName, AddonData.AddonHumanName);
        }
    }
}
