using System;

namespace SBO.UI
{
    /// <summary>
    /// Thrown when the client could not create a form.
    /// </summary>
    public class FormCreationException : Exception
    {
        public FormCreationException(string message) : base(message)
        {
        }
    }
}
