using System;

namespace SBO.UI
{
    /// <summary>
    /// Thrown when SetNextAutoNumber is called on a system form.
    /// </summary>
    public class SetNextAutoNumberSystemFormException : Exception
    {
        public SetNextAutoNumberSystemFormException()
            : base("SetNextAutoNumber can not be used on a system form")
        {
        }
    }
}
