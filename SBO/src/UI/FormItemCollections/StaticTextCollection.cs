/*
 * Creates and looks up the static text items of a form: the indexer wraps an existing item by uid,
 * and Add creates an item, sets its width and caption, and returns the wrapper.
 */
using SAPbouiCOM;
using SBO.UI.FormItems;

namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The static texts (labels) of a form.
    /// </summary>
    public class StaticTextCollection : FormItemCollection
    {
        public StaticTextCollection(B1Form form) : base(form)
        {
        }

        /// <summary>
        /// Each access builds a new wrapper around the item.
        /// </summary>
        public B1StaticText this[string uid] { get { return new B1StaticText(GetInnerItem(uid), Form); } }

        /// <summary>
        /// Adds a static text.
        /// </summary>
        public B1StaticText Add(string uid, string caption, int width)
        {
            Item item = AddInnerItem(uid, BoFormItemTypes.it_STATIC);
            // The width is set as given; unlike SetSize, -1 is not read as the client's default.
            item.Width = width;
            B1StaticText staticText = new B1StaticText(item, Form);
            staticText.Caption = caption;
            return staticText;
        }
    }
}
