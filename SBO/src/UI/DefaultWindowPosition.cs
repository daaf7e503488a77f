namespace SBO.UI
{
    /// <summary>
    /// Where a new window is placed.
    /// </summary>
    public enum DefaultWindowPosition
    {
        /// <summary>In the middle of the client's desktop.</summary>
        Centered
    }
}
