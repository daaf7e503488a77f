namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The folders (tabs) of a form.
    /// </summary>
    public class FolderCollection : FormItemCollection
    {
        public FolderCollection(B1Form form) : base(form)
        {
        }
    }
}
