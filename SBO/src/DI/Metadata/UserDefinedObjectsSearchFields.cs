using System.Collections.Generic;

namespace SBO.DI.Metadata
{
    /// <summary>
    /// The find columns of a user-defined object: column alias to description, in the order added.
    /// </summary>
    public class UserDefinedObjectsSearchFields : Dictionary<string, string>
    {
    }
}
