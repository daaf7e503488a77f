using SAPbouiCOM;
using SBO.UI.FormItems;

namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The grids of a form.
    /// </summary>
    public class GridCollection : FormItemCollection
    {
        public GridCollection(B1Form form) : base(form)
        {
        }

        public B1Grid this[string uid] { get { return new B1Grid(GetInnerItem(uid), Form); } }

        /// <summary>
        /// Adds a grid that shows a data table.
        /// </summary>
        public B1Grid Add(string uid, B1DataTable dataTable, int width, int height, BoMatrixSelect selectionMode)
        {
            Item item = AddInnerItem(uid, BoFormItemTypes.it_GRID);
            SetSize(item, width, height);
            B1Grid grid = new B1Grid(item, Form);
            grid.InnerGrid.DataTable = dataTable.InnerDataTable;
            grid.InnerGrid.SelectionMode = selectionMode;
            return grid;
        }
    }
}
