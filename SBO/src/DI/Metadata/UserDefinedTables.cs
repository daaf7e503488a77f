using System.Collections.Generic;
using System.Linq;

namespace SBO.DI.Metadata
{
    /// <summary>
    /// Static helpers about user-defined tables (OUTB).
    /// </summary>
    public static class UserDefinedTables
    {
        private const int MasterDataType = 1;
        private const int DocumentType = 3;

        /// <param name="table">The table name without "@"</param>
        public static bool IsTableMasterDataType(string table)
        {
            return GetTableType(table) == MasterDataType;
        }

        /// <param name="table">The table name without "@"</param>
        public static bool IsTableDocumentType(string table)
        {
            return GetTableType(table) == DocumentType;
        }

        /// <summary>
        /// OUTB.ObjectType of the table, or null when there is no such table.
        /// </summary>
        private static int? GetTableType(string table)
        {
            var where = SBO.AddonLogic.Addon.IsHanaConnection ? " WHERE \"TableName\" = @table" : " WHERE [TableName] = @table";
            var entry = B1Recordset.ObjectGenerator<TableEntry>.GetRecords(where,
                new List<B1RecordsetCommandParameter> { new B1RecordsetCommandParameter("table", table) }).FirstOrDefault();
            return entry == null ? (int?)null : entry.ObjectType;
        }

        [B1Table("OUTB")]
        private class TableEntry : IB1Object
        {
            [B1Field("ObjectType")]
            public int ObjectType { get; set; }
        }
    }
}
