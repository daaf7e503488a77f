namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The option buttons of a form.
    /// </summary>
    public class OptionBtnCollection : FormItemCollection
    {
        public OptionBtnCollection(B1Form form) : base(form)
        {
        }
    }
}
