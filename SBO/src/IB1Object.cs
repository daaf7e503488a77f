namespace SBO
{
    /// <summary>
    /// Marks a class that the object generator can fill from a table through its B1Table/B1Field attributes.
    /// </summary>
    public interface IB1Object
    {
    }
}
