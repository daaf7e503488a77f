/*
 * One lock serializes every lookup. The first call fills _cache from the table rows of the current
 * TranslatorVersion. Each miss is translated by GetCached, which also passes the result to Insert
 * to add a row. A failed load or insert switches to memory only for the rest of the process, so
 * later misses stay in _cache without touching the table.
 */
using System;
using System.Collections.Generic;
using SBO.AddonLogic.Model;
using SBO.DI;

namespace SBO.AddonLogic.Control
{
    /// <summary>
    /// Caches the HANA translations of T-SQL queries in the user table @BOY_SBO_QUERYCACHE, shared by
    /// all users of the company. Without that table the translations are kept in memory only.
    /// </summary>
    public static class QueryCacheDatabaseController
    {
        private static readonly object Sync = new object();
        private static Dictionary<string, string> _cache;
        /// <summary>
        /// Set to false by UseMemoryOnly and never set back to true.
        /// </summary>
        private static bool _useTable = true;
        private static bool _busy;

        public static string GetHanaFromTsql(string tsql)
        {
            // The lock is reentrant for the same thread, which is how one of the cache's own
            // queries can re-enter while _busy is set; other threads wait.
            lock (Sync)
            {
                // The cache's own queries come back here (e.g. the next code); they are translated, not cached.
                if (_busy)
                {
                    return QueryCacheNoneController.GetHanaFromTsql(tsql);
                }

                _busy = true;
                try
                {
                    // The table is loaded only once: after a failed load, the partly filled or
                    // empty dictionary is kept and the table is not read again.
                    if (_cache == null)
                    {
                        _cache = Load();
                    }

                    return QueryCacheNoneController.GetCached(_cache, tsql, Insert);
                }
                finally
                {
                    _busy = false;
                }
            }
        }

        private static Dictionary<string, string> Load()
        {
            var cache = new Dictionary<string, string>();
            try
            {
                foreach (var entry in B1Recordset.ObjectGenerator<QueryCache>.GetRecords())
                {
                    // Rows of another translator version are skipped, so their queries are
                    // translated again and inserted as new rows. A repeated T-SQL text keeps the
                    // last row read.
                    if (entry.Version == QueryCacheNoneController.TranslatorVersion)
                    {
                        cache[entry.Tsql] = entry.Hana;
                    }
                }
            }
            catch (Exception ex)
            {
                UseMemoryOnly(ex);
            }

            return cache;
        }

        private static void Insert(string tsql, string hana)
        {
            if (!_useTable)
            {
                return;
            }

            try
            {
                // The generated code is also used as the Name.
                var code = B1Recordset.GetNextAutoCodeWithLeadingZeroes("[@BOY_SBO_QUERYCACHE]");
                B1RecordsetCommand.Query(QueryParsingOptions.NoParsing,
                    "INSERT INTO \"@BOY_SBO_QUERYCACHE\" (\"Code\", \"Name\", \"U_BOY_TSQL\", \"U_BOY_HANA\", \"U_BOY_VERSION\") " +
                    "VALUES (@Code, @Name, @Tsql, @Hana, @Version)",
                    new B1RecordsetCommandParameter("Code", code),
                    new B1RecordsetCommandParameter("Name", code),
                    new B1RecordsetCommandParameter("Tsql", tsql),
                    new B1RecordsetCommandParameter("Hana", hana),
                    new B1RecordsetCommandParameter("Version", QueryCacheNoneController.TranslatorVersion));
            }
            catch (Exception ex)
            {
                UseMemoryOnly(ex);
            }
        }

        private static void UseMemoryOnly(Exception ex)
        {
            _useTable = false;
            SBO.Logging.Log.WriteDefaultLogEntry("The query cache table @BOY_SBO_QUERYCACHE is not used: " + ex.Message);
        }
    }
}
