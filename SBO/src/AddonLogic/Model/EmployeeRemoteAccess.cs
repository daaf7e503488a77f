/*
 * Holds one set of remote access credentials and the role they grant. The values are set once by
 * the constructor and are read-only from outside.
 */
namespace SBO.AddonLogic.Model
{
    public class EmployeeRemoteAccess
    {
        public EmployeeRemoteAccess(string user, string pass, EmployeeRemoterAccessRole role)
        {
            User = user;
            Pass = pass;
            Role = role;
        }

        public string User { get; private set; }

        public string Pass { get; private set; }

        public EmployeeRemoterAccessRole Role { get; private set; }
    }
}
