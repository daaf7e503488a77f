using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// Wraps a DB data source (a table bound to a form).
    /// </summary>
    public class B1DbDataSource
    {
        public B1DbDataSource(DBDataSource dbDataSource)
        {
            InnerDbDataSource = dbDataSource;
        }

        public DBDataSource InnerDbDataSource { get; private set; }

        /// <summary>
        /// Sets a field of the current record.
        /// </summary>
        public void SetValue(string field, string value)
        {
            InnerDbDataSource.SetValue(field, InnerDbDataSource.Offset, value);
        }
    }
}
