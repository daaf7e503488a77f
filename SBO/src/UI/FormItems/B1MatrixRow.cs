using System.Globalization;
using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// A row of a matrix.
    /// </summary>
    public class B1MatrixRow
    {
        private readonly Matrix _matrix;

        public B1MatrixRow(Matrix matrix, int row)
        {
            _matrix = matrix;
            Row = row;
        }

        /// <summary>
        /// Gets the row number, starting at 1.
        /// </summary>
        public int Row { get; private set; }

        /// <summary>
        /// Gets the value of the cell in the given column.
        /// </summary>
        public string GetValueAsString(string columnUid)
        {
            return ((EditText)_matrix.Columns.Item(columnUid).Cells.Item(Row).Specific).Value;
        }

        /// <summary>
        /// Gets the value of the cell in the given column as a number; an empty value gives 0.
        /// </summary>
        public int GetValueAsInteger(string columnUid)
        {
            string value = GetValueAsString(columnUid);
            return string.IsNullOrEmpty(value) ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
