namespace SBO.AddonLogic.Entities
{
    /// <summary>
    /// The form part of an item-level filter; without items the whole form is covered.
    /// </summary>
    public class B1EventFilterForm
    {
        public B1EventFilterForm(string formType, params B1EventFilterItem[] items)
        {
            FormType = formType;
            Items = items;
        }

        public string FormType { get; private set; }

        public B1EventFilterItem[] Items { get; private set; }
    }
}
