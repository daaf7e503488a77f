using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// Wraps a static text (label).
    /// </summary>
    public class B1StaticText : B1Item
    {
        public B1StaticText(Item item, B1Form form) : base(item, form)
        {
            InnerStaticText = (StaticText)item.Specific;
        }

        public StaticText InnerStaticText { get; private set; }

        public string Caption { get { return InnerStaticText.Caption; } set { InnerStaticText.Caption = value; } }

        /// <summary>
        /// Gets or sets the shown text; for a static text this is its caption.
        /// </summary>
        public string ItemValue { get { return Caption; } set { Caption = value; } }

        public BoTextStyle TextStyle { get { return (BoTextStyle)InnerItem.TextStyle; } set { InnerItem.TextStyle = (int)value; } }
    }
}
