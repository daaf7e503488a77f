using System.Collections.Generic;

namespace SBO.DI.Metadata
{
    /// <summary>
    /// The child tables of a user-defined object: table name to log table name (null for none), in the order added.
    /// </summary>
    public class UserDefinedObjectsLines : Dictionary<string, string>
    {
    }
}
