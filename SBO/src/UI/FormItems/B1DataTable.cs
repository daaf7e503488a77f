using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// Wraps a data table of a form.
    /// </summary>
    public class B1DataTable
    {
        public B1DataTable(DataTable dataTable)
        {
            InnerDataTable = dataTable;
        }

        public DataTable InnerDataTable { get; private set; }

        public DataRows Rows { get { return InnerDataTable.Rows; } }

        public DataColumns Columns { get { return InnerDataTable.Columns; } }

        /// <summary>
        /// Sets the value of a cell.
        /// </summary>
        /// <param name="column">The column uid.</param>
        /// <param name="row">The row, starting at 0.</param>
        /// <param name="value">The value.</param>
        public void SetValue(string column, int row, string value)
        {
            InnerDataTable.SetValue(column, row, value);
        }
    }
}
