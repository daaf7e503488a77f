/*
 * Holds the connection details for one company database and turns them into a connection string
 * that fits the server type. Both constructors fill the same read-only properties, and the older
 * one always turns integrated security off. GetConnectionString builds a HANA driver string for
 * HANA. It returns null for DB2, MaxDB and Sybase. Every other type gets a SQL Server style
 * string, and there integrated security decides whether the user and password go in.
 */
using System;
using System.Text;
using SAPbobsCOM;

namespace SBO.AddonLogic.Model
{
    public class DatabaseInformation
    {
        /// <summary>
        /// Marked obsolete, so callers get a compiler warning. It behaves exactly like the other
        /// constructor called with useIntegratedSecurity false.
        /// </summary>
        [Obsolete("20120723 - Use overload that use integrated security")]
        public DatabaseInformation(string databaseUsername, string databasePassword, string server, string database, BoDataServerTypes dataServerType)
        {
            DatabaseUsername = databaseUsername;
            Database = database;
            Server = server;
            DatabasePassword = databasePassword;
            DataServerType = dataServerType;
            UseIntegratedSecurity = false;
        }

        /// <summary>
        ///     Contructor overload that supports integrated security
        /// </summary>
        /// <param name="databaseUsername"></param>
        /// <param name="databasePassword"></param>
        /// <param name="useIntegratedSecurity"></param>
        /// <param name="server"></param>
        /// <param name="database"></param>
        /// <param name="dataServerType"></param>
        public DatabaseInformation(string databaseUsername, string databasePassword, bool useIntegratedSecurity, string server, string database, BoDataServerTypes dataServerType)
        {
            UseIntegratedSecurity = useIntegratedSecurity;
            DatabaseUsername = databaseUsername;
            Database = database;
            Server = server;
            DatabasePassword = databasePassword;
            DataServerType = dataServerType;
        }

        /// <summary>
        /// Only the default branch of GetConnectionString reads this flag, so a HANA string always
        /// carries the user and password.
        /// </summary>
        public bool UseIntegratedSecurity { get; }

        public BoDataServerTypes DataServerType { get; }

        public string Server { get; }

        public string Database { get; }

        public string DatabaseUsername { get; }

        public string DatabasePassword { get; }

        /// <summary>
        /// Builds the string fresh on every call from the stored properties, and nothing is cached.
        /// </summary>
        public string GetConnectionString()
        {
            switch (DataServerType)
            {
                case BoDataServerTypes.dst_HANADB:
                    var hanaConnectionString = new StringBuilder();
                    // IntPtr.Size is 8 in a 64-bit process, so the driver name follows the process
                    // bitness: a 32-bit process gets the name ending in 32.
                    if (System.IntPtr.Size == 8)
                        hanaConnectionString.Append("DRIVER={B1CRHPROXY}");
                    else
                        hanaConnectionString.Append("DRIVER={B1CRHPROXY32}");
                    // For example, user B1USER, server hana01:30015 and database SBODEMO give
                    // ";UID=B1USER;PWD=...;SERVERNODE=hana01:30015;CS="SBODEMO"". The database
                    // name goes inside quotes.
                    hanaConnectionString.AppendFormat(";UID={0};PWD={1};SERVERNODE={2};CS=\"{3}\"", DatabaseUsername, DatabasePassword, Server, Database);
                    return hanaConnectionString.ToString();
                // DB2, MaxDB and Sybase get no string at all, so callers must cope with a null
                // result.
                case BoDataServerTypes.dst_DB_2:
                case BoDataServerTypes.dst_MAXDB:
                case BoDataServerTypes.dst_SYBASE:
                    return null;
                // Every type not listed above ends here, including all the MS SQL server types.
                default:
                    var sb = new StringBuilder();
                    // Uses the Windows identity of the process, so DatabaseUsername and
                    // DatabasePassword are left out even when they are set.
                    if (UseIntegratedSecurity)
                    {
                        sb.AppendFormat("Data Source={0};", Server);
                        sb.AppendFormat("Initial Catalog={0};", Database);
                        // SSPI is part of Active Directory Trusted Connection
                        sb.AppendFormat(" Integrated Security = SSPI;");
                    }
                    else
                    {
                        // For example, server SQL01, database SBODEMO and user b1 give "Data
                        // Source=SQL01;Initial Catalog=SBODEMO;User Id=b1;Password=...;".
                        sb.AppendFormat("Data Source={0};", Server);
                        sb.AppendFormat("Initial Catalog={0};", Database);
                        sb.AppendFormat("User Id={0};", DatabaseUsername);
                        sb.AppendFormat("Password={0};", DatabasePassword);
                    }

                    return sb.ToString();
            }
        }
    }
}
