using System;

namespace SBO
{
    /// <summary>
    /// The table a class maps to, written exactly as in the database (user tables with "@").
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class B1TableAttribute : Attribute
    {
        public B1TableAttribute(string uid)
        {
            Uid = uid;
        }

        public string Uid { get; private set; }
    }
}
