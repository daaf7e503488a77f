namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The rectangles of a form.
    /// </summary>
    public class RectangleCollection : FormItemCollection
    {
        public RectangleCollection(B1Form form) : base(form)
        {
        }
    }
}
