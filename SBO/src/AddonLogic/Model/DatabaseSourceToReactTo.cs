namespace SBO.AddonLogic.Model
{
    /// <summary>
    /// Database servers a known error applies to; All (0) is the value of an unset property.
    /// </summary>
    public enum DatabaseSourceToReactTo
    {
        All = 0,
        MsSql
    }
}
