namespace SBO.UI.Utilities
{
    /// <summary>
    /// The items of a form whose values are remembered between sessions. No items are defined yet.
    /// </summary>
    public class LastValueItemCollection
    {
    }
}
