using System;

namespace SBO.UI
{
    /// <summary>
    /// Thrown when a form has no item at the wanted index.
    /// </summary>
    public class ItemNotFoundByIndexException : Exception
    {
        public ItemNotFoundByIndexException(string formTypeEx, string formTitle, int index)
            : base(string.Format("The item with index {0} was not found on the form '{1}' ({2})", index, formTitle, formTypeEx))
        {
        }
    }
}
