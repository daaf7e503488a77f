/*
 * A list of user licence assignments, with helpers to count the assigned users and check one user.
 */
using System.Collections.Generic;
using System.Linq;

namespace SBO.AddonLogic.Model
{
    public class UserAssignmentCollection : List<UserAssignment>
    {
        /// <summary>
        /// Counts only the entries with Assigned true, so a list of three entries with two assigned
        /// gives 2.
        /// </summary>
        public int GetAssigmentCount()
        {
            return this.Count(userAssignment => userAssignment.Assigned);
        }

        public bool HasUserALicense(string username)
        {
            // The exact name "Support" always passes without looking at the list. The check is
            // case-sensitive, so "support" falls through to the list lookup.
            if (username == "Support")
            {
                return true;
            }

            // Compares names without regard to case, for example "ANNA" against "anna", and also
            // requires Assigned. An empty list gives false, and a null username throws once there
            // is at least one entry.
            return this.Any(userAssignment => userAssignment.Username.ToUpperInvariant() == username.ToUpperInvariant() && userAssignment.Assigned);
        }
    }
}
