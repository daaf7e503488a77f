using SBO.UI.FormItems;

namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The matrixes of a form.
    /// </summary>
    public class MatrixCollection : FormItemCollection
    {
        public MatrixCollection(B1Form form) : base(form)
        {
        }

        public B1Matrix this[string uid] { get { return new B1Matrix(GetInnerItem(uid), Form); } }
    }
}
