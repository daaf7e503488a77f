namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The choose-from-lists of a form.
    /// </summary>
    public class ChooseFromListCollection : FormItemCollection
    {
        public ChooseFromListCollection(B1Form form) : base(form)
        {
        }
    }
}
