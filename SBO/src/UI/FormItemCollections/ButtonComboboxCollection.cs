namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The button combo boxes of a form.
    /// </summary>
    public class ButtonComboboxCollection : FormItemCollection
    {
        public ButtonComboboxCollection(B1Form form) : base(form)
        {
        }
    }
}
