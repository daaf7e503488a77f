namespace SBO.AddonLogic.Entities
{
    /// <summary>
    /// The item part of an item-level filter. The client filters by form only, so the framework checks the item itself.
    /// </summary>
    public class B1EventFilterItem
    {
        public B1EventFilterItem(string itemUid)
        {
            ItemUid = itemUid;
        }

        public string ItemUid { get; private set; }
    }
}
