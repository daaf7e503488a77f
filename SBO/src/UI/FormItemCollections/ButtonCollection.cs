using SAPbouiCOM;
using SBO.AddonLogic.LRF;
using SBO.UI.FormItems;

namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The buttons of a form.
    /// </summary>
    public class ButtonCollection : FormItemCollection
    {
        // OK and Cancel sit at the bottom left of the client area, Cancel to the right of OK.
        private const int OkCancelWidth = 65;
        private const int OkCancelMargin = 5;

        public ButtonCollection(B1Form form) : base(form)
        {
        }

        public B1Button this[string uid] { get { return new B1Button(GetInnerItem(uid), Form); } }

        public B1Button Add(string uid, string caption)
        {
            return Add(uid, caption, -1, -1);
        }

        public B1Button Add(string uid, string caption, int width)
        {
            return Add(uid, caption, width, -1);
        }

        /// <summary>
        /// Adds a button.
        /// </summary>
        public B1Button Add(string uid, string caption, int width, int height)
        {
            Item item = AddInnerItem(uid, BoFormItemTypes.it_BUTTON);
            SetSize(item, width, height);
            B1Button button = new B1Button(item, Form);
            button.Caption = caption;
            return button;
        }

        /// <summary>
        /// Adds the OK button (uid "1"), which the client handles as the form's OK / Add / Update button.
        /// </summary>
        public B1Button AddOk()
        {
            return AddOk("1", SboTranslation.Ok);
        }

        /// <summary>
        /// Adds a button at the place of the OK button.
        /// </summary>
        public B1Button AddOk(string uid, string caption)
        {
            return AddBottomButton(uid, caption, OkCancelMargin);
        }

        /// <summary>
        /// Adds the Cancel button (uid "2"), which the client handles as the form's close button.
        /// </summary>
        public B1Button AddCancel()
        {
            return AddBottomButton("2", "Cancel", OkCancelMargin + OkCancelWidth + OkCancelMargin);
        }

        private B1Button AddBottomButton(string uid, string caption, int left)
        {
            B1Button button = Add(uid, caption, OkCancelWidth);
            button.Move(left, Form.ClientHeight - button.Height - OkCancelMargin);
            return button;
        }
    }
}
