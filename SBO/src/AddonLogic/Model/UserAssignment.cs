/*
 * Records whether one named user has been assigned a licence. Both values are fixed by the
 * constructor.
 */
namespace SBO.AddonLogic.Model {
    public class UserAssignment {
        public UserAssignment(string username, bool assigned) {
            Username = username;
            Assigned = assigned;
        }

        public string Username { get; private set; }

        public bool Assigned { get; private set; }
    }
}
