using SBO;

namespace SBO.AddonLogic.Model
{
    [B1Table("@BOY_SBO_QUERYCACHE")]
    public class QueryCache : IB1Object
    {
        /// <summary>
        /// The user defined unique code. 
        /// </summary>
        [B1Field("Code")]
        public string Code { get; private set; }

        /// <summary>
        /// The user defined friendly name
        /// </summary>
        [B1Field("Name")]
        public string Name { get; private set; }

        [B1Field("U_BOY_TSQL")]
        public string Tsql { get; set; }

        [B1Field("U_BOY_HANA")]
        public string Hana { get; set; }

        public QueryCache()
        {
        }

        /// <summary>
        /// Code and Name are not set here, so they stay null until the object is loaded from the
        /// table.
        /// </summary>
        public QueryCache(string tsql, string hana, int version)
        {
            Tsql = tsql;
            Hana = hana;
            Version = version;
        }

        /// <summary>
        /// Used for versioning of the schema stored in the table
        /// </summary>
        [B1Field("U_BOY_VERSION")]
        public int Version { get; set; }
    }
}
