namespace SBO.DI
{
    /// <summary>
    /// Where the HANA translations of T-SQL queries are cached.
    /// </summary>
    public enum B1RecordsetHanaQueryCacheOptions
    {
        /// <summary>
        /// In the user table @BOY_SBO_QUERYCACHE (the default).
        /// </summary>
        Database = 0,

        /// <summary>
        /// In a file in the user's CachedData folder.
        /// </summary>
        File,

        /// <summary>
        /// Not cached: every query is translated again.
        /// </summary>
        None
    }
}
