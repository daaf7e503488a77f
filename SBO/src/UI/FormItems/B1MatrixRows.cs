using System.Collections.Generic;
using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// The rows of a matrix.
    /// </summary>
    public class B1MatrixRows
    {
        private readonly Matrix _matrix;

        public B1MatrixRows(Matrix matrix)
        {
            _matrix = matrix;
        }

        /// <summary>
        /// Gets the selected rows in row order.
        /// </summary>
        public IEnumerable<B1MatrixRow> SelectedRows
        {
            get
            {
                int row = _matrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
                while (row != -1)
                {
                    yield return new B1MatrixRow(_matrix, row);
                    row = _matrix.GetNextSelectedRow(row, BoOrderType.ot_RowOrder);
                }
            }
        }
    }
}
