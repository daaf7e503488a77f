using SAPbouiCOM;
using SBO.UI.FormItems;

namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The combo boxes of a form.
    /// </summary>
    public class ComboBoxCollection : FormItemCollection
    {
        public ComboBoxCollection(B1Form form) : base(form)
        {
        }

        public B1ComboBox this[string uid] { get { return new B1ComboBox(GetInnerItem(uid), Form); } }

        /// <summary>
        /// Adds a combo box bound to a user data source.
        /// </summary>
        /// <param name="uid">The item uid.</param>
        /// <param name="displayDescription">Shows the description of the chosen value instead of the value.</param>
        /// <param name="userDataSourceUid">The user data source that holds the value.</param>
        /// <param name="width">The width.</param>
        public B1ComboBox Add(string uid, bool displayDescription, string userDataSourceUid, int width)
        {
            Item item = AddInnerItem(uid, BoFormItemTypes.it_COMBO_BOX);
            item.Width = width;
            item.DisplayDesc = displayDescription;
            B1ComboBox comboBox = new B1ComboBox(item, Form);
            comboBox.InnerComboBox.DataBind.SetBound(true, "", userDataSourceUid);
            return comboBox;
        }
    }
}
