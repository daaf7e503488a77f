namespace SBO.UI
{
    /// <summary>
    /// Menu items of the Business One client.
    /// </summary>
    public static class B1MenuItem
    {
        /// <summary>
        /// Activates the menu item with the given uid, as if the user had chosen it.
        /// </summary>
        /// <param name="menuUid">The menu uid, e.g. "275" for the help of the active form.</param>
        public static void ActivateMenuItem(string menuUid)
        {
            Connection.SboApplication.ActivateMenuItem(menuUid);
        }
    }
}
