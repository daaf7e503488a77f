using System;
using System.Diagnostics;

namespace SBO.Businesslogic
{
    /// <summary>
    /// Opens a URL or file with the program the operating system associates with it.
    /// </summary>
    public static class ExternalLauncher
    {
        /// <summary>
        /// Ignores an empty target and never throws (a failed start is logged).
        /// </summary>
        public static void Run(string target)
        {
            if (string.IsNullOrEmpty(target))
                return;

            try
            {
                Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Logging.Log.WriteDefaultLogEntry(string.Format("Could not open {0}: {1}", target, ex.Message), Logging.LogEntryType.Warning);
            }
        }
    }
}
