namespace SBO.AddonLogic.Model
{
    /// <summary>
    /// Where an error was raised; a known error reacting to All matches errors from everywhere.
    /// </summary>
    public enum ErrorSource
    {
        All,
        Startup
    }
}
