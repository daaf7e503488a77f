using System;

namespace SBO
{
    /// <summary>
    /// The column a property maps to, written exactly as in the database. The value type follows the property's type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class B1FieldAttribute : Attribute
    {
        public B1FieldAttribute(string uid)
        {
            Uid = uid;
        }

        public string Uid { get; private set; }
    }
}
