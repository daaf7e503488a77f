namespace SBO.UI
{
    /// <summary>
    /// Event types a form can subscribe to through its <see cref="B1FormAttribute"/>. The values are those of SAP's BoEventTypes.
    /// </summary>
    public enum B1EventTypes
    {
        /// <summary>An item was pressed (et_ITEM_PRESSED).</summary>
        ItemPressed = 1
    }
}
