using System;
using System.Collections.Generic;
using System.Text;
using SBO.DI;

namespace SBO.AddonLogic.Control
{
    /// <summary>
    /// Translates T-SQL to HANA SQL every time (no cache). Holds the rule-based translator that the
    /// file and database caches use on a miss.
    /// </summary>
    public static class QueryCacheNoneController
    {
        /// <summary>
        /// Version of the translation rules; cached translations of another version are made again.
        /// </summary>
        internal const int TranslatorVersion = 1;

        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "DISTINCT", "TOP", "FROM", "WHERE", "AND", "OR", "NOT", "AS", "ON", "JOIN", "INNER", "LEFT", "RIGHT",
            "FULL", "OUTER", "CROSS", "GROUP", "BY", "ORDER", "ASC", "DESC", "HAVING", "IN", "IS", "NULL", "LIKE", "ESCAPE",
            "BETWEEN", "EXISTS", "ANY", "SOME", "ALL", "UNION", "CASE", "WHEN", "THEN", "ELSE", "END", "INSERT", "INTO",
            "VALUES", "UPDATE", "SET", "DELETE", "INT", "INTEGER", "BIGINT", "SMALLINT", "DECIMAL", "NUMERIC", "FLOAT",
            "REAL", "CHAR", "NCHAR", "VARCHAR", "NVARCHAR", "DATE", "DATETIME", "TIME", "TIMESTAMP"
        };

        /// <summary>
        /// T-SQL names that HANA writes differently (functions when followed by "(", otherwise types).
        /// </summary>
        private static readonly Dictionary<string, string> Renames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "ISNULL", "IFNULL" }, { "LEN", "LENGTH" }, { "GETDATE", "NOW" }, { "DATETIME", "TIMESTAMP" }, { "INT", "INTEGER" }
        };

        /// <summary>
        /// [x] becomes "x"; unquoted identifiers (tables, columns, aliases) are double-quoted in their
        /// written case, since HANA would upper-case them; keywords, functions, literals (also N'..'),
        /// numbers and "quoted" names stay; a few T-SQL functions and types are renamed.
        /// </summary>
        public static string GetHanaFromTsql(string tsql)
        {
            var hana = new StringBuilder(tsql.Length + 32);
            int i = 0;
            while (i < tsql.Length)
            {
                char c = tsql[i];
                if (c == '\'' || c == '"')
                {
                    int end = B1RecordsetCommand.FindQuoteEnd(tsql, i);
                    hana.Append(tsql, i, end - i + 1);
                    i = end + 1;
                }
                else if (c == '[')
                {
                    int end = B1RecordsetCommand.FindQuoteEnd(tsql, i);
                    hana.Append(Quote(tsql.Substring(i + 1, end - i - 1).Replace("]]", "]")));
                    i = end + 1;
                }
                else if (c == '-' && i + 1 < tsql.Length && tsql[i + 1] == '-')
                {
                    int end = tsql.IndexOf('\n', i);
                    end = end < 0 ? tsql.Length : end;
                    hana.Append(tsql, i, end - i);
                    i = end;
                }
                else if (char.IsDigit(c))
                {
                    int end = i;
                    while (end < tsql.Length && (char.IsLetterOrDigit(tsql[end]) || tsql[end] == '.'))
                    {
                        end++;
                    }
                    hana.Append(tsql, i, end - i);
                    i = end;
                }
                else if (B1RecordsetCommand.IsNameChar(c))
                {
                    int end = i;
                    while (end < tsql.Length && B1RecordsetCommand.IsNameChar(tsql[end]))
                    {
                        end++;
                    }
                    hana.Append(TranslateWord(tsql.Substring(i, end - i), i > 0 ? tsql[i - 1] : ' ', end < tsql.Length ? tsql[end] : ' '));
                    i = end;
                }
                else
                {
                    hana.Append(c);
                    i++;
                }
            }

            return hana.ToString();
        }

        /// <summary>
        /// The cached translation; on a miss a new one is added to the cache and handed to store.
        /// </summary>
        internal static string GetCached(Dictionary<string, string> cache, string tsql, Action<string, string> store)
        {
            string hana;
            if (!cache.TryGetValue(tsql, out hana))
            {
                hana = GetHanaFromTsql(tsql);
                cache[tsql] = hana;
                store(tsql, hana);
            }

            return hana;
        }

        private static string TranslateWord(string word, char before, char after)
        {
            string renamed;
            if (after == '\'' && (word == "N" || word == "n"))
            {
                return word;
            }
            if (before != '.' && after != '.' && (after == '(' || Keywords.Contains(word)))
            {
                return Renames.TryGetValue(word, out renamed) ? renamed : word;
            }
            return Quote(word);
        }

        private static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }
    }
}
