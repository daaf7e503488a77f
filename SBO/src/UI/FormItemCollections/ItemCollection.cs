using SBO.UI.FormItems;

namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// All items of a form, of any type.
    /// </summary>
    public class ItemCollection : FormItemCollection
    {
        public ItemCollection(B1Form form) : base(form)
        {
        }

        public int Count { get { return Form.InnerFormItems.Count; } }

        /// <summary>
        /// Gets the item at the given index (from 0); throws when there is none.
        /// </summary>
        public B1Item this[int index] { get { return new B1Item(Form.InnerFormItems.Item(index), Form); } }

        /// <summary>
        /// Gets the item with the given uid; throws when there is none.
        /// </summary>
        public B1Item this[string uid] { get { return new B1Item(GetInnerItem(uid), Form); } }
    }
}
