using System;

namespace SBO.UI
{
    /// <summary>
    /// Declares the form type of a form class and the extra event types that the add-on's event filter subscribes for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class B1FormAttribute : Attribute
    {
        public B1FormAttribute(string formType, params B1EventTypes[] eventTypes)
        {
            FormType = formType;
            B1EventTypes = eventTypes ?? new B1EventTypes[0];
        }

        public string FormType { get; private set; }

        public B1EventTypes[] B1EventTypes { get; private set; }
    }
}
