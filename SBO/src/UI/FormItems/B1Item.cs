using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// Wraps an item of a Business One form.
    /// </summary>
    public class B1Item
    {
        // Space between items placed below (as B1Form's DefaultVerticalSpacing) and beside each other.
        private const int DefaultVerticalSpacing = 1;
        private const int DefaultHorizontalSpacing = 15;

        private const int OffScreenLeft = 10000;

        public B1Item(Item item, B1Form form)
        {
            InnerItem = item;
            Form = form;
        }

        public Item InnerItem { get; private set; }

        protected B1Form Form { get; private set; }

        public string UniqueID { get { return InnerItem.UniqueID; } }

        public BoFormItemTypes Type { get { return InnerItem.Type; } }

        public int Left { get { return InnerItem.Left; } set { InnerItem.Left = value; } }

        public int Top { get { return InnerItem.Top; } set { InnerItem.Top = value; } }

        public int Width { get { return InnerItem.Width; } set { InnerItem.Width = value; } }

        public int Height { get { return InnerItem.Height; } set { InnerItem.Height = value; } }

        public bool Visible { get { return InnerItem.Visible; } set { InnerItem.Visible = value; } }

        public bool Enabled { get { return InnerItem.Enabled; } set { InnerItem.Enabled = value; } }

        /// <summary>
        /// Moves the item to the given position.
        /// </summary>
        public void Move(int left, int top)
        {
            InnerItem.Left = left;
            InnerItem.Top = top;
        }

        /// <summary>
        /// Places the item below another item, left aligned with it.
        /// </summary>
        public void PlaceBelow(B1Item other)
        {
            PlaceBelow(other, DefaultVerticalSpacing);
        }

        public void PlaceBelow(string otherUid)
        {
            PlaceBelow(Form.Items[otherUid], DefaultVerticalSpacing);
        }

        public void PlaceBelow(string otherUid, int spacing)
        {
            PlaceBelow(Form.Items[otherUid], spacing);
        }

        public void PlaceBelow(B1Item other, int spacing)
        {
            Move(other.Left, other.Top + other.Height + spacing);
        }

        /// <summary>
        /// Places the item to the right of another item, top aligned with it.
        /// </summary>
        public void PlaceRightTo(B1Item other)
        {
            PlaceRightTo(other, DefaultHorizontalSpacing);
        }

        public void PlaceRightTo(string otherUid)
        {
            PlaceRightTo(Form.Items[otherUid], DefaultHorizontalSpacing);
        }

        public void PlaceRightTo(string otherUid, int spacing)
        {
            PlaceRightTo(Form.Items[otherUid], spacing);
        }

        public void PlaceRightTo(B1Item other, int spacing)
        {
            Move(other.Left + other.Width + spacing, other.Top);
        }

        /// <summary>
        /// Places the item to the left of another item, top aligned with it.
        /// </summary>
        public void PlaceLeftTo(B1Item other)
        {
            Move(other.Left - Width - DefaultHorizontalSpacing, other.Top);
        }

        /// <summary>
        /// Links the item to another item (e.g. a label to its field). The other item takes over the panes of this item.
        /// </summary>
        public void LinkTo(B1Item other)
        {
            InnerItem.LinkTo = other.UniqueID;
            other.InnerItem.FromPane = InnerItem.FromPane;
            other.InnerItem.ToPane = InnerItem.ToPane;
        }

        public void LinkTo(string otherUid)
        {
            LinkTo(Form.Items[otherUid]);
        }

        /// <summary>
        /// Makes the item the active item of its form.
        /// </summary>
        public void Focus()
        {
            Form.ActiveItem = UniqueID;
        }

        /// <summary>
        /// Moves the item out of the visible area of the form.
        /// </summary>
        public void MoveOffScreen()
        {
            InnerItem.Left = OffScreenLeft;
        }

        /// <summary>
        /// Sets whether the item is editable in the given modes of an auto managed form.
        /// </summary>
        public void SetEnabledStatus(BoAutoFormMode mode, bool isEditable)
        {
            InnerItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)mode, isEditable ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
        }

        /// <summary>
        /// Sets whether the item is visible in the given modes of an auto managed form.
        /// </summary>
        public void SetVisibility(BoAutoFormMode mode, bool isVisible)
        {
            InnerItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Visible, (int)mode, isVisible ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
        }

        /// <summary>
        /// Clicks the item, as the user would.
        /// </summary>
        public void Click()
        {
            InnerItem.Click(BoCellClickType.ct_Regular);
        }
    }
}
