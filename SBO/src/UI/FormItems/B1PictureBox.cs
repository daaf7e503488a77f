using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// Wraps a picture box.
    /// </summary>
    public class B1PictureBox : B1Item
    {
        public B1PictureBox(Item item, B1Form form) : base(item, form)
        {
            InnerPictureBox = (PictureBox)item.Specific;
        }

        public PictureBox InnerPictureBox { get; private set; }

        /// <summary>
        /// Gets or sets the path of the shown picture.
        /// </summary>
        public string Picture { get { return InnerPictureBox.Picture; } set { InnerPictureBox.Picture = value; } }
    }
}
