using System;

namespace SBO.UI
{
    /// <summary>
    /// Thrown when an item can not be used on a form, e.g. made the active item.
    /// </summary>
    public class InvalidItemException : Exception
    {
        public InvalidItemException(string itemUid, SAPbouiCOM.Form form)
            : base(string.Format("The item '{0}' is not valid on the form '{1}' (Uid: {2})", itemUid, form.TypeEx, form.UniqueID))
        {
        }
    }
}
