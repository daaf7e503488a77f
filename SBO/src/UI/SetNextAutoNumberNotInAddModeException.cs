using System;

namespace SBO.UI
{
    /// <summary>
    /// Thrown when SetNextAutoNumber is called on a form that is not in add mode.
    /// </summary>
    public class SetNextAutoNumberNotInAddModeException : Exception
    {
        public SetNextAutoNumberNotInAddModeException()
            : base("SetNextAutoNumber can only be used when the form is in add mode")
        {
        }
    }
}
