namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The ActiveX items of a form.
    /// </summary>
    public class ActiveXCollection : FormItemCollection
    {
        public ActiveXCollection(B1Form form) : base(form)
        {
        }
    }
}
