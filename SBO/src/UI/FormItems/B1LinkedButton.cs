using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// Wraps a linked button (the arrow that opens the linked object).
    /// </summary>
    public class B1LinkedButton : B1Item
    {
        public B1LinkedButton(Item item, B1Form form) : base(item, form)
        {
            InnerLinkedButton = (LinkedButton)item.Specific;
        }

        public LinkedButton InnerLinkedButton { get; private set; }

        public BoLinkedObject LinkedObject { get { return InnerLinkedButton.LinkedObject; } set { InnerLinkedButton.LinkedObject = value; } }
    }
}
