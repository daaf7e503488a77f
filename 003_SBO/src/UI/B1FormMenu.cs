namespace SBO.UI
{
    /// <summary>
    /// Wraps the menu of a form.
    /// </summary>
    public class B1FormMenu
    {
        /// <summary>
        /// Creates the wrapper for the menu of a form.
        /// </summary>
        /// <param name="menus">The menus of the form.</param>
        public B1FormMenu(SAPbouiCOM.Menus menus)
        {
            InnerMenus = menus;
        }

        /// <summary>
        /// Gets the wrapped menus.
        /// </summary>
        public SAPbouiCOM.Menus InnerMenus { get; private set; }
    }
}
