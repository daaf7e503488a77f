using SBO.DI;

namespace SBO.Businesslogic
{
    /// <summary>
    /// Country codes and names from the company's country table (OCRY).
    /// </summary>
    public static class CountryFunctions
    {
        /// <summary>
        /// The code of the country with this name, or "" when there is none.
        /// </summary>
        public static string GetCodeFromName(string countryName)
        {
            return GetValue("SELECT Code FROM OCRY WHERE Name = @value", countryName);
        }

        /// <summary>
        /// The name of the country with this code, or "" when there is none.
        /// </summary>
        /// <param name="code">Country code, e.g. "DK"</param>
        /// <param name="language">The language asked for (callers pass "UK" for English); OCRY holds one name
        /// per country, in the company's language, which is returned for every language.</param>
        public static string GetNameFromCode(string code, string language)
        {
            return GetValue("SELECT Name FROM OCRY WHERE Code = @value", code);
        }

        private static string GetValue(string sql, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            var recordset = B1RecordsetCommand.Query(QueryParsingOptions.Default, sql, new B1RecordsetCommandParameter("value", value));
            return recordset.EoF ? string.Empty : recordset[0].Value.ToString();
        }
    }
}
