using System.Collections.Generic;

namespace SBO.Businesslogic.ID
{
    /// <summary>
    /// The main tables of well-known SAP Business One system forms.
    /// </summary>
    public static class Table
    {
        private static readonly Dictionary<string, string> TablesByFormType = new Dictionary<string, string>
        {
            { "134", "OCRD" },
            { "150", "OITM" },
            { "149", "OQUT" },
            { "139", "ORDR" },
            { "140", "ODLN" },
            { "133", "OINV" },
            { "179", "ORIN" },
            { "142", "OPOR" },
            { "143", "OPDN" },
            { "141", "OPCH" }
        };

        /// <summary>
        /// The main table of the form type (e.g. "134" gives OCRD), or null for an unknown form.
        /// </summary>
        public static string GetFromFormType(string formType)
        {
            string table;
            return formType != null && TablesByFormType.TryGetValue(formType, out table) ? table : null;
        }
    }
}
