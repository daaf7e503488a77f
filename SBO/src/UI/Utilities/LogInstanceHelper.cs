using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SAPbouiCOM;
using SBO.AddonLogic;
using SBO.DI;
using SBO.DI.Metadata;

namespace SBO.UI.Utilities
{
    /// <summary>
    /// Shows an older version (log instance) of a UDO record: the client keeps each version in the UDO's log tables
    /// (named in OUDO.LogTable and UDO1.LogName) with the instance number in the column LogInst.
    /// </summary>
    internal static class LogInstanceHelper
    {
        private static readonly XNamespace Di = "http://www.sap.com/SBO/SDK/DI";

        /// <summary>
        /// The UDO's main and child tables, each mapped to its log table; tables without a log table are left out.
        /// </summary>
        internal static List<LogInstanceTableReplace> GetNeededReplacementsForUdo(string udoType)
        {
            var replaces = new List<LogInstanceTableReplace>();
            AddReplaces(replaces, "SELECT TableName, LogTable FROM OUDO WHERE Code = @code", "LogTable", udoType);
            AddReplaces(replaces, "SELECT TableName, LogName FROM UDO1 WHERE Code = @code ORDER BY SonNum", "LogName", udoType);
            return replaces;
        }

        /// <summary>
        /// Loads the rows of the record (key and instance) from the log tables into the form's data sources of those
        /// tables and disables the form except its folders. Returns true when the main table had the row.
        /// </summary>
        internal static bool LoadLogInstanceDataAndDisableForm(ModuleFormAdapterEx form, string udoType, string key, int instance,
            List<LogInstanceTableReplace> replaces)
        {
            var keyColumn = UserDefinedObjects.GetUdoType(udoType) == SAPbobsCOM.BoUDOObjType.boud_Document ? "DocEntry" : "Code";
            var loaded = false;
            for (var i = 0; i < replaces.Count; i++)
            {
                DBDataSource source;
                try
                {
                    source = form.InnerFormDbDataSources.Item(replaces[i].Target);
                }
                catch (Exception)
                {
                    // The form has no data source for this table (e.g. it was built in code).
                    continue;
                }

                var rows = XDocument.Parse(B1RecordsetCommand.Query(QueryParsingOptions.Default, string.Format("SELECT * FROM [{0}] WHERE {1} = @key AND LogInst = @instance", replaces[i].Target, keyColumn),
                    new B1RecordsetCommandParameter("key", key), new B1RecordsetCommandParameter("instance", instance)).GetAsXml()).Descendants(Di + "Row").ToList();
                // The recordset XML gives every value as the text a data source takes (dates as yyyyMMdd).
                for (var row = 0; row < rows.Count; row++)
                    foreach (var field in rows[row].Descendants(Di + "Field"))
                        source.SetValue(field.Element(Di + "Alias").Value, row, field.Element(Di + "Value").Value);
                if (i == 0)
                    loaded = rows.Count > 0;
            }

            // The focus moves to the off-screen field, the only item that stays enabled besides the folders.
            form.FocusOffScreenDummyField();
            var focused = form.ActiveItem;
            var items = form.InnerFormItems;
            for (var i = 0; i < items.Count; i++)
            {
                var item = items.Item(i);
                if (item.Type != BoFormItemTypes.it_FOLDER && item.UniqueID != focused)
                    item.Enabled = false;
            }
            return loaded;
        }

        private static void AddReplaces(List<LogInstanceTableReplace> replaces, string sql, string logColumn, string udoType)
        {
            for (var rs = B1RecordsetCommand.Query(QueryParsingOptions.Default, sql, new B1RecordsetCommandParameter("code", udoType)); !rs.EoF; rs.MoveNext())
            {
                var logTable = rs.GetValueAsString(logColumn);
                if (logTable != string.Empty)
                    replaces.Add(new LogInstanceTableReplace(WithPrefix(rs.GetValueAsString("TableName")), WithPrefix(logTable)));
            }
        }

        /// <summary>
        /// UDO tables are user tables; OUDO and UDO1 keep their names without the "@".
        /// </summary>
        private static string WithPrefix(string table)
        {
            return table.StartsWith("@") ? table : "@" + table;
        }
    }
}
