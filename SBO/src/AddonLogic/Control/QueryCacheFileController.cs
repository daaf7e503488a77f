/*
 * Keeps one in-memory dictionary for the current cache file under a lock. The dictionary is read
 * from the user's QueryCacheHana.xml on first use, or again when that path changes. On a miss,
 * GetCached translates the query and the whole dictionary is written back, with each entry stamped
 * with the current TranslatorVersion. Entries of older versions, which are dropped on load,
 * therefore vanish from the file at the next save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SBO.AddonLogic.Control
{
    /// <summary>
    /// Caches the HANA translations of T-SQL queries in a file in the user's CachedData folder.
    /// </summary>
    public static class QueryCacheFileController
    {
        private static readonly object Sync = new object();
        private static Dictionary<string, string> _cache;
        private static string _cacheFile;

        public static string GetHanaFromTsql(string tsql)
        {
            lock (Sync)
            {
                var cacheFile = Addon.AddonData.GetUserCachedDataFolder() + "\\QueryCacheHana.xml";
                // The path is recomputed on every call; a different folder replaces the in-memory
                // entries with those of the new file.
                if (_cache == null || _cacheFile != cacheFile)
                {
                    _cacheFile = cacheFile;
                    _cache = Load(cacheFile);
                }

                // The store callback ignores the pair it receives, because that pair is already in
                // _cache and Save writes all of it.
                return QueryCacheNoneController.GetCached(_cache, tsql, (t, h) => Save(cacheFile));
            }
        }

        /// <summary>
        /// The translations of the current translator version; an unreadable file counts as empty.
        /// </summary>
        private static Dictionary<string, string> Load(string cacheFile)
        {
            var cache = new Dictionary<string, string>();
            try
            {
                if (File.Exists(cacheFile))
                {
                    foreach (var query in XDocument.Load(cacheFile).Root.Elements("Query")
                        .Where(q => (int?)q.Attribute("Version") == QueryCacheNoneController.TranslatorVersion))
                    {
                        // A repeated T-SQL text keeps the last element read.
                        cache[(string)query.Element("Tsql")] = (string)query.Element("Hana");
                    }
                }
            }
            catch (Exception ex)
            {
                SBO.Logging.Log.WriteDefaultLogEntry("Could not read the query cache " + cacheFile + ": " + ex.Message);
            }

            return cache;
        }

        /// <summary>
        /// Writes the whole cache; a failure is logged and the translation still used.
        /// </summary>
        private static void Save(string cacheFile)
        {
            try
            {
                // Every miss rewrites the full file, so the cost grows with the number of cached
                // queries.
                new XDocument(new XElement("QueryCache", _cache.Select(q => new XElement("Query",
                    new XAttribute("Version", QueryCacheNoneController.TranslatorVersion),
                    new XElement("Tsql", q.Key), new XElement("Hana", q.Value))))).Save(cacheFile);
            }
            catch (Exception ex)
            {
                SBO.Logging.Log.WriteDefaultLogEntry("Could not write the query cache " + cacheFile + ": " + ex.Message);
            }
        }
    }
}
