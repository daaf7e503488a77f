using System;
using System.Collections.Generic;
using System.Linq;

namespace SBO.DI.Metadata
{
    /// <summary>
    /// Writes table and field names the way the DI API metadata objects expect them.
    /// </summary>
    internal static class MetaDataHelper
    {
        /// <summary>
        /// "@TABLE" becomes "TABLE"; null stays null.
        /// </summary>
        internal static string RemoveTablePrefix(string table)
        {
            return table != null && table.StartsWith("@") ? table.Substring(1) : table;
        }

        /// <summary>
        /// A copy with the "@" removed from the child tables and their log tables; null stays null.
        /// </summary>
        internal static UserDefinedObjectsLines RemoveTablePrefix(UserDefinedObjectsLines lines)
        {
            if (lines == null)
            {
                return null;
            }

            var result = new UserDefinedObjectsLines();
            foreach (var line in lines)
            {
                result.Add(RemoveTablePrefix(line.Key), RemoveTablePrefix(line.Value));
            }

            return result;
        }

        /// <summary>
        /// "U_FIELD" becomes "FIELD" (the DI API takes user field aliases without "U_").
        /// </summary>
        internal static List<string> RemoveFieldPrefix(List<string> fields)
        {
            return fields.Select(f => f.StartsWith("U_", StringComparison.OrdinalIgnoreCase) ? f.Substring(2) : f).ToList();
        }
    }
}
