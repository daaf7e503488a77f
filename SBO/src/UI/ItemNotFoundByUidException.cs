using System;

namespace SBO.UI
{
    /// <summary>
    /// Thrown when a form has no item with the wanted uid.
    /// </summary>
    public class ItemNotFoundByUidException : Exception
    {
        public ItemNotFoundByUidException(string formTypeEx, string formTitle, string itemUid)
            : base(string.Format("The item with uid '{0}' was not found on the form '{1}' ({2})", itemUid, formTitle, formTypeEx))
        {
        }
    }
}
