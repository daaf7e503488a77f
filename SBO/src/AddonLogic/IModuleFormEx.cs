namespace SBO.AddonLogic
{
    /// <summary>
    /// Marks an extended form class; the attribute scan registers every concrete one with a B1Form attribute.
    /// </summary>
    public interface IModuleFormEx
    {
    }
}
