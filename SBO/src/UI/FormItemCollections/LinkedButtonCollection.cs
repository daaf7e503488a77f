using SAPbouiCOM;
using SBO.UI.FormItems;

namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The linked buttons of a form.
    /// </summary>
    public class LinkedButtonCollection : FormItemCollection
    {
        public LinkedButtonCollection(B1Form form) : base(form)
        {
        }

        public B1LinkedButton this[string uid] { get { return new B1LinkedButton(GetInnerItem(uid), Form); } }

        /// <summary>
        /// Adds a linked button that opens the object whose key is in the linked item.
        /// </summary>
        /// <param name="uid">The item uid.</param>
        /// <param name="linkToItemUid">The item holding the key.</param>
        /// <param name="linkedObject">The object type to open.</param>
        public B1LinkedButton Add(string uid, string linkToItemUid, BoLinkedObject linkedObject)
        {
            Item item = AddInnerItem(uid, BoFormItemTypes.it_LINKED_BUTTON);
            item.LinkTo = linkToItemUid;
            B1LinkedButton linkedButton = new B1LinkedButton(item, Form);
            linkedButton.LinkedObject = linkedObject;
            return linkedButton;
        }
    }
}
