/*
 * Wraps a button item, adding caption access on top of the shared placement and state members of
 * B1Item.
 */
using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// Wraps a button.
    /// </summary>
    public class B1Button : B1Item
    {
        public B1Button(Item item, B1Form form) : base(item, form)
        {
            // The cast fails for an item that is not a button.
            InnerButton = (Button)item.Specific;
        }

        public Button InnerButton { get; private set; }

        public string Caption { get { return InnerButton.Caption; } set { InnerButton.Caption = value; } }
    }
}
