using SAPbouiCOM;

namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// Base of the item collections of a <see cref="B1Form"/>: keeps the form and reaches its items.
    /// </summary>
    public abstract class FormItemCollection
    {
        protected FormItemCollection(B1Form form)
        {
            Form = form;
        }

        protected B1Form Form { get; private set; }

        /// <summary>
        /// Gets the item with the given uid; throws when the form has none.
        /// </summary>
        protected Item GetInnerItem(string uid)
        {
            return Form.InnerFormItems.Item(uid);
        }

        /// <summary>
        /// Adds a new item at the top left corner (0, 0), where the placing methods of <see cref="B1Form"/> take it as not placed yet.
        /// </summary>
        protected Item AddInnerItem(string uid, BoFormItemTypes type)
        {
            return Form.InnerFormItems.Add(uid, type);
        }

        /// <summary>
        /// Sets the size of an item; -1 keeps the client's default.
        /// </summary>
        protected static void SetSize(Item item, int width, int height)
        {
            if (width != -1)
            {
                item.Width = width;
            }
            if (height != -1)
            {
                item.Height = height;
            }
        }
    }
}
