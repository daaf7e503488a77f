using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// Wraps a grid that shows a data table.
    /// </summary>
    public class B1Grid : B1Item
    {
        public B1Grid(Item item, B1Form form) : base(item, form)
        {
            InnerGrid = (Grid)item.Specific;
        }

        public Grid InnerGrid { get; private set; }

        /// <summary>
        /// Gets the columns of the grid by uid.
        /// </summary>
        public B1GridColumns Columns { get { return new B1GridColumns(InnerGrid.Columns); } }

        public int CollapseLevel { get { return InnerGrid.CollapseLevel; } set { InnerGrid.CollapseLevel = value; } }

        /// <summary>
        /// Sets the font color of a row.
        /// </summary>
        /// <param name="row">The row, starting at 1.</param>
        /// <param name="color">The color.</param>
        public void SetRowFontColor(int row, System.Drawing.Color color)
        {
            // The client takes colors as red + green * 256 + blue * 65536.
            InnerGrid.CommonSetting.SetRowFontColor(row, color.R | (color.G << 8) | (color.B << 16));
        }

        /// <summary>
        /// Sizes all columns to their content.
        /// </summary>
        public void AutoResizeColumns()
        {
            InnerGrid.AutoResizeColumns();
        }
    }
}
