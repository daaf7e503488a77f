using System;

namespace SBO.UI
{
    /// <summary>
    /// Thrown when no open form has the wanted uid.
    /// </summary>
    public class FormNotFoundException : Exception
    {
        public FormNotFoundException(string formUid, Exception innerException)
            : base(string.Format("The form with uid '{0}' was not found", formUid), innerException)
        {
        }
    }
}
