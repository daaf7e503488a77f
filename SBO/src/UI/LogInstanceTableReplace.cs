namespace SBO.UI
{
    /// <summary>
    /// Replaces a table of a form's data sources with its log table, so that a form shows an older instance of a record.
    /// </summary>
    public class LogInstanceTableReplace
    {
        /// <summary>
        /// Creates the replacement.
        /// </summary>
        /// <param name="source">The table the form is bound to, e.g. "@BOY_TABLE".</param>
        /// <param name="target">The log table to use instead, e.g. "@ABOY_TABLE".</param>
        public LogInstanceTableReplace(string source, string target)
        {
            Source = source;
            Target = target;
        }

        /// <summary>
        /// Gets the table that is replaced.
        /// </summary>
        public string Source { get; private set; }

        /// <summary>
        /// Gets the log table that replaces it.
        /// </summary>
        public string Target { get; private set; }
    }
}
