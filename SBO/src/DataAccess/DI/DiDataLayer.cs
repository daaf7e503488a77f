using SBO.DI;

namespace SBO.DataAccess.DI
{
    /// <summary>
    /// Reads single values through the DI API recordset; no row gives "" or 0.
    /// </summary>
    public class DiDataLayer
    {
        public string GetValueAsString(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            return B1Recordset.GetStringValueFromSQL(sql, options);
        }

        public double GetValueAsDouble(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            return B1Recordset.GetDoubleValueFromSQL(sql, options);
        }
    }
}
