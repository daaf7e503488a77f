/*
 * Roots a permission hierarchy: a parent name over a list of top-level PermissionEntry nodes.
 */
using System.Collections.Generic;
using System.Linq;

namespace SBO.AddonLogic
{
    public class PermissionTree
    {
        /// <summary>
        /// Permission Tree Parent.
        /// </summary>
        public string Parent { get; private set; }
        /// <summary>
        /// Permission Tree Children.
        /// </summary>
        public List<PermissionEntry> Children { get; private set; }


        /// <summary>
        /// Copies the params array into a new list; an explicit null array makes ToList throw.
        /// </summary>
        public PermissionTree(string parent, params PermissionEntry[] children)
        {
            Parent = parent;
            Children = children.ToList();
        }
    }
}
