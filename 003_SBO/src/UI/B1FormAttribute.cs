using System;

namespace SBO.UI
{
    /// <summary>
    /// Declares the form type of a form class and the extra event types that the add-on's event filter subscribes for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class B1FormAttribute : Attribute
    {
        /// <summary>
        /// Creates the attribute.
        /// </summary>
        /// <param name="formType">The form type (TypeEx) of the form.</param>
        /// <param name="eventTypes">The event types the form needs besides the default ones.</param>
        public B1FormAttribute(string formType, params B1EventTypes[] eventTypes)
        {
            FormType = formType;
            B1EventTypes = eventTypes ?? new B1EventTypes[0];
        }

        /// <summary>
        /// Gets the form type.
        /// </summary>
        public string FormType { get; private set; }

        /// <summary>
        /// Gets the extra event types.
        /// </summary>
        public B1EventTypes[] B1EventTypes { get; private set; }
    }
}
