using SAPbouiCOM;
using SBO.UI.FormItems;

namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The picture boxes of a form.
    /// </summary>
    public class PictureBoxCollection : FormItemCollection
    {
        public PictureBoxCollection(B1Form form) : base(form)
        {
        }

        public B1PictureBox this[string uid] { get { return new B1PictureBox(GetInnerItem(uid), Form); } }

        /// <summary>
        /// Adds a picture box.
        /// </summary>
        /// <param name="uid">The item uid.</param>
        /// <param name="picturePath">The path of the picture; empty for none.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public B1PictureBox Add(string uid, string picturePath, int width, int height)
        {
            Item item = AddInnerItem(uid, BoFormItemTypes.it_PICTURE);
            SetSize(item, width, height);
            B1PictureBox pictureBox = new B1PictureBox(item, Form);
            if (!string.IsNullOrEmpty(picturePath))
            {
                pictureBox.Picture = picturePath;
            }
            return pictureBox;
        }
    }
}
