namespace SBO.UI
{
    /// <summary>
    /// Wraps the menu of a form.
    /// </summary>
    public class B1FormMenu
    {
        public B1FormMenu(SAPbouiCOM.Menus menus)
        {
            InnerMenus = menus;
        }

        public SAPbouiCOM.Menus InnerMenus { get; private set; }
    }
}
