/*
 * Holds one node of a permission hierarchy: an ID, a name, the form types it covers, whether it
 * grants full access by default, and nested child entries.
 */
using System.Collections.Generic;
namespace SBO.AddonLogic
{
    public class PermissionEntry
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<string> FormTypes { get; set; }
        public bool DefaultFullAccess { get; set; }
        public PermissionEntry[] Children { get; set; }

        /// <summary>
        /// A null or empty formType leaves FormTypes as an empty list instead of holding an empty
        /// string.
        /// </summary>
        public PermissionEntry(string id, string name, string formType, bool defaultFullAccess, params PermissionEntry[] children)
        {
            Id = id;
            Name = name;
            DefaultFullAccess = defaultFullAccess;
            Children = children;
            FormTypes = new List<string>();
            if (!string.IsNullOrEmpty(formType))
                FormTypes.Add(formType);
        }

        /// <summary>
        /// Stores the caller's list itself, so a null argument leaves FormTypes null.
        /// </summary>
        public PermissionEntry(string id, string name, List<string> formTypes, bool defaultFullAccess, params PermissionEntry[] children)
        {
            Id = id;
            Name = name;
            FormTypes = formTypes;
            DefaultFullAccess = defaultFullAccess;
            Children = children;
        }
    }
}
