/*
 * Wraps a form's matrix item by casting its specific object once; each read of Rows builds a new
 * B1MatrixRows over that matrix.
 */
using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// Wraps a matrix.
    /// </summary>
    public class B1Matrix : B1Item
    {
        public B1Matrix(Item item, B1Form form) : base(item, form)
        {
            InnerMatrix = (Matrix)item.Specific;
        }

        public Matrix InnerMatrix { get; private set; }

        public B1MatrixRows Rows { get { return new B1MatrixRows(InnerMatrix); } }
    }
}
