/*
 * Maps a form type and UI item id to a table name and database field, returning null when the form
 * has no table or the map lacks the table or item.
 */
using System;
using System.Collections.Generic;

namespace SBO.Businesslogic
{
    public static partial class UiItemToDatabaseFieldMapper
    {
        public static DatabaseFieldInformation GetDatabaseFieldInformationFromUi(string formType, string itemUid)
        {
            string tableString = ID.Table.GetFromFormType(formType);

            if (tableString == null)
            {
                return null;
            }

            string tableName = tableString.ToUpperInvariant();

            var data = new Dictionary<string, Dictionary<string, string>>();
            // BuildDataStructure fills this empty map on every call.
            BuildDataStructure(data);

            if (data.ContainsKey(tableName))
            {
                var databaseFields = data[tableName];

                // Lookup uses the upper-cased id, so only upper-case keys in the map can match.
                string itemUidUpperInvariant =
                    itemUid.ToUpperInvariant();

                if (databaseFields.ContainsKey(itemUidUpperInvariant))
                {
                    return new DatabaseFieldInformation(tableName,
                        databaseFields[itemUidUpperInvariant]);
                }
            }

            // Reached when the table or item is missing from the map.
            return null;
        }
    }
}
