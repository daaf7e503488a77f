using System.Collections.Generic;

namespace SBO.Businesslogic
{
    public static partial class UiItemToDatabaseFieldMapper
    {
        /// <summary>
        /// Fills TABLE -> {ITEM UID -> column} for the key items of well-known system forms
        /// (business partner and item master data, sales and purchase documents).
        /// </summary>
        private static void BuildDataStructure(Dictionary<string, Dictionary<string, string>> data)
        {
            data["OCRD"] = new Dictionary<string, string> { { "5", "CardCode" }, { "7", "CardName" } };
            data["OITM"] = new Dictionary<string, string> { { "5", "ItemCode" }, { "7", "ItemName" } };
            foreach (var table in new[] { "OQUT", "ORDR", "ODLN", "OINV", "ORIN", "OPOR", "OPDN", "OPCH" })
            {
                data[table] = new Dictionary<string, string>
                {
                    { "4", "CardCode" },
                    { "54", "CardName" },
                    { "8", "DocNum" },
                    { "10", "DocDate" },
                    { "12", "DocDueDate" },
                    { "46", "TaxDate" },
                    { "14", "NumAtCard" },
                    { "16", "Comments" }
                };
            }
        }
    }
}
