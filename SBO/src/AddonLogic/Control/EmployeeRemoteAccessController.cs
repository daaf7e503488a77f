using System;
using System.Collections.Generic;
using SBO.AddonLogic.LRF;
using SBO.AddonLogic.Model;
using SBO.DI;

namespace SBO.AddonLogic.Control
{
    /// <summary>
    /// Reads and writes an employee's remote access (user, password, role), kept in the user-defined fields
    /// U_BOY_RA_USER, U_BOY_RA_PASS and U_BOY_RA_ROLE of the employee table OHEM.
    /// </summary>
    public static class EmployeeRemoteAccessController
    {
        /// <summary>
        /// The password the dialog shows for a stored one; saving it keeps the stored password.
        /// </summary>
        internal const string UnchangedPassword = "DUMMY_%#¤%1";

        /// <summary>
        /// The employee's remote access; empty values when the employee has none (or does not exist).
        /// </summary>
        public static EmployeeRemoteAccess GetEmployeeData(int employeeId)
        {
            var recordset = B1RecordsetCommand.Query(QueryParsingOptions.NoParsing, "SELECT COALESCE(\"U_BOY_RA_USER\", '') AS \"RaUser\", COALESCE(\"U_BOY_RA_PASS\", '') AS \"RaPass\", " +
                "COALESCE(\"U_BOY_RA_ROLE\", 0) AS \"RaRole\" FROM \"OHEM\" WHERE \"empID\" = @EmployeeId",
                new B1RecordsetCommandParameter("EmployeeId", employeeId));
            if (recordset.EoF)
                return new EmployeeRemoteAccess(string.Empty, string.Empty, default(EmployeeRemoterAccessRole));

            return new EmployeeRemoteAccess(recordset.GetValueAsString("RaUser"), recordset.GetValueAsString("RaPass"),
                (EmployeeRemoterAccessRole) recordset.GetValueAsInteger("RaRole"));
        }

        /// <summary>
        /// Stores user, password and role; the placeholder password leaves the stored one as it is.
        /// Throws for an empty user or password.
        /// </summary>
        public static void UpdateEmployeeData(int employeeId, EmployeeRemoteAccess data)
        {
            if (string.IsNullOrEmpty(data.User))
                throw new ArgumentException(SboTranslation.UserCantBeEmpty);
            if (string.IsNullOrEmpty(data.Pass))
                throw new ArgumentException(SboTranslation.PasswordCantBeEmpty);

            var keepPassword = data.Pass == UnchangedPassword;
            B1RecordsetCommand.Query(QueryParsingOptions.NoParsing, "UPDATE \"OHEM\" SET \"U_BOY_RA_USER\" = @User, \"U_BOY_RA_ROLE\" = @Role" +
                (keepPassword ? "" : ", \"U_BOY_RA_PASS\" = @Pass") + " WHERE \"empID\" = @EmployeeId",
                new B1RecordsetCommandParameter("EmployeeId", employeeId), new B1RecordsetCommandParameter("User", data.User),
                new B1RecordsetCommandParameter("Pass", data.Pass), new B1RecordsetCommandParameter("Role", data.Role));
        }

        /// <summary>
        /// The roles for the role combo box: the role's number -> its name.
        /// </summary>
        public static Dictionary<string, string> GetRolesAsValidValues()
        {
            var roles = new Dictionary<string, string>();
            foreach (EmployeeRemoterAccessRole role in Enum.GetValues(typeof(EmployeeRemoterAccessRole)))
                roles[((int) role).ToString()] = role.ToString();
            return roles;
        }
    }
}
