namespace SBO
{
    /// <summary>
    /// How a query is prepared before it runs.
    /// </summary>
    public enum QueryParsingOptions
    {
        /// <summary>
        /// On HANA the T-SQL is translated to HANA SQL (through the query cache) before it runs.
        /// </summary>
        Default,

        /// <summary>
        /// The SQL runs as written; it must already be in the dialect of the connected database.
        /// </summary>
        NoParsing
    }
}
