namespace SBO.AddonLogic
{
    /// <summary>
    /// Marks a module of an add-on; ModuleAdapter is the implementation that Addon starts and routes events to.
    /// </summary>
    public interface IModule
    {
    }
}
