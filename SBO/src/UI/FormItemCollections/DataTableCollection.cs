using SBO.UI.FormItems;

namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The data tables of a form.
    /// </summary>
    public class DataTableCollection : FormItemCollection
    {
        public DataTableCollection(B1Form form) : base(form)
        {
        }

        public B1DataTable this[string uid] { get { return new B1DataTable(Form.InnerFormDataTables.Item(uid)); } }

        /// <summary>
        /// Adds an empty data table.
        /// </summary>
        public B1DataTable Add(string uid)
        {
            return new B1DataTable(Form.InnerFormDataTables.Add(uid));
        }
    }
}
