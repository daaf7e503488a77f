namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The check boxes of a form.
    /// </summary>
    public class CheckBoxCollection : FormItemCollection
    {
        public CheckBoxCollection(B1Form form) : base(form)
        {
        }
    }
}
