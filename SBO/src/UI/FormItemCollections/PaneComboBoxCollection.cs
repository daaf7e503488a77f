namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The pane combo boxes of a form.
    /// </summary>
    public class PaneComboBoxCollection : FormItemCollection
    {
        public PaneComboBoxCollection(B1Form form) : base(form)
        {
        }
    }
}
