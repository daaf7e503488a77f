using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// Gives access to the columns of a grid by uid.
    /// </summary>
    public class B1GridColumns
    {
        private readonly GridColumns _columns;

        public B1GridColumns(GridColumns columns)
        {
            _columns = columns;
        }

        /// <summary>
        /// Gets the column with the given uid; throws when there is none.
        /// </summary>
        public GridColumn this[string columnUid] { get { return _columns.Item(columnUid); } }
    }
}
