using SAPbouiCOM;
using SBO.UI.FormItems;

namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The edit texts and text areas of a form.
    /// </summary>
    public class EditTextCollection : FormItemCollection
    {
        public EditTextCollection(B1Form form) : base(form)
        {
        }

        public B1EditText this[string uid] { get { return new B1EditText(GetInnerItem(uid), Form); } }

        /// <summary>
        /// Adds an edit text that is not bound to a data source.
        /// </summary>
        /// <param name="uid">The item uid.</param>
        /// <param name="description">The description the client shows for the item.</param>
        public B1EditText Add(string uid, string description)
        {
            return Add(uid, description, null);
        }

        /// <summary>
        /// Adds an edit text bound to a user data source.
        /// </summary>
        public B1EditText Add(string uid, string description, string userDataSourceUid)
        {
            return Create(uid, BoFormItemTypes.it_EDIT, description, userDataSourceUid, -1, -1);
        }

        public B1EditText Add(string uid, string description, string userDataSourceUid, int width)
        {
            return Create(uid, BoFormItemTypes.it_EDIT, description, userDataSourceUid, width, -1);
        }

        /// <summary>
        /// Adds a text area (extended edit text) bound to a user data source.
        /// </summary>
        public B1EditText AddTextArea(string uid, string description, string userDataSourceUid, int width, int height)
        {
            return AddTextArea(uid, description, userDataSourceUid, width, height, false);
        }

        /// <summary>
        /// Adds a text area (extended edit text) bound to a user data source.
        /// </summary>
        /// <param name="scrollBars">Shows a vertical scroll bar, for long texts.</param>
        public B1EditText AddTextArea(string uid, string description, string userDataSourceUid, int width, int height, bool scrollBars)
        {
            B1EditText editText = Create(uid, BoFormItemTypes.it_EXTEDIT, description, userDataSourceUid, width, height);
            if (scrollBars)
            {
                editText.InnerEditText.ScrollBars = BoScrollBars.sb_Vertical;
            }
            return editText;
        }

        private B1EditText Create(string uid, BoFormItemTypes type, string description, string userDataSourceUid, int width, int height)
        {
            Item item = AddInnerItem(uid, type);
            SetSize(item, width, height);
            item.Description = description;
            B1EditText editText = new B1EditText(item, Form);
            if (!string.IsNullOrEmpty(userDataSourceUid))
            {
                editText.InnerEditText.DataBind.SetBound(true, "", userDataSourceUid);
            }
            return editText;
        }
    }
}
