// Stand-in for the SAP Business One DI API (SAPbobsCOM): the company, whose database is a SQLite file.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Mono.Data.Sqlite;

namespace SAPbobsCOM
{
    /// <summary>
    /// A company database. CompanyDB names the SQLite file; Connect opens it and creates the SAP tables the
    /// add-on framework reads and writes.
    /// </summary>
    public class Company
    {
        internal const int E_FAIL = unchecked((int)0x80004005);

        /// <summary>
        /// Table name, then its columns: "name" is text (NOCASE), "name:i" int, "name:d" datetime,
        /// "name=expr" a text column generated from expr.
        /// </summary>
        private static readonly string[] Tables =
        {
            "OADM CompnyName",
            "OLGT UnitCode:i UnitName", "OWGT UnitCode:i UnitName", "OCYC Code:i Name", "OPLN ListNum:i ListName",
            "OTER territryID:i descript", "OARG CstGrpCode:i CstGrpName", "OCQG GroupCode:i GroupName",
            "OITG ItmsTypCod:i ItmsGrpNam", "OQCN CategoryId:i CatName", "OHLD HldCode", "ODUT TermCode TermName",
            "OACT AcctCode AcctName", "OCRY Code Name AddrFormat:i", "OCST Code Name Country", "OADF Code:i Name Format",
            "OCRD CardCode CardName CardType Country State1", "OITM ItemCode ItemName", "OITB ItmsGrpCod:i ItmsGrpNam",
            "OCTG GroupNum:i PymntGroup", "OCRN CurrCode CurrName", "OSLP SlpCode:i SlpName",
            "OCRG GroupCode:i GroupName GroupType", "OBPP PrioCode:i PrioDesc", "OVTG Code Name Category",
            "OLNG Code:i Name", "OMRC FirmCode:i FirmName", "OSTC Code Name ValidForAR",
            "NNM1 Series:i SeriesName ObjectCode", "OPRJ PrjCode PrjName", "OOCR OcrCode OcrName",
            "OSHP TrnspCode:i TrnspName", "OIDC Code Name", "OPYM PayMethCod Descript Type", "OCLT Code:i Name",
            "OUSR INTERNAL_K:i USER_CODE U_NAME GROUPS:i", "OUPT PermId Name ParentID", "UPT1 PermId FormId", "USR3 UserLink:i PermId Permission",
            "OUDP Code:i Name", "OHTR reasonID:i name", "OUBR Code:i Name",
            "OHTY typeID:i name", "OHTM teamID:i name", "OHPS posID:i name", "OHST statusID:i name", "OHED edType:i name",
            "OBGD BgdCode BgdName", "OWHS WhsCode WhsName", "OEXD ExpnsCode:i ExpnsName",
            "OHEM empID:i U_BOY_RA_USER U_BOY_RA_PASS U_BOY_RA_ROLE:i",
            "OUTB TableName Descr ObjectType:i",
            "OUDO Code Name TYPE TableName LogTable CanCancel CanClose CanDelete CanYearTransfer ManageSeries CanFind CanLog",
            "UDO1 Code SonNum:i TableName LogName", "UDO2 Code ColumnNumber:i ColumnAlias ColumnDescription",
            "OUKD TableName KeyId:i KeyName UniqueKey", "UKD1 TableName KeyId:i ElementId:i ColAlias",
            "@BOY_SBO_QUERYCACHE Code Name U_BOY_TSQL U_BOY_HANA U_BOY_VERSION:i", "@BOY_SBO_VERSION Code Name U_BOY_VERSION"
        };

        private static readonly string[] DocumentTables =
            { "OINV", "ORIN", "ODLN", "ORDN", "ORDR", "OPCH", "ORPC", "OPDN", "ORPD", "OPOR", "OQUT", "ODRF", "ODPI", "ODPO" };

        private int _lastErrorCode;
        private string _lastErrorDescription = string.Empty;

        static Company()
        {
            SqliteFunction.RegisterFunction(typeof(IsNumericFunction));
        }

        public Company()
        {
            // CompanyDB here is a file path, taken from SBO_DI_DATABASE or else sbo-company.sqlite
            // in the temp folder, whereas in the DI API it names a company database on the server.
            var path = Environment.GetEnvironmentVariable("SBO_DI_DATABASE");
            CompanyDB = string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "sbo-company.sqlite") : path;
            BoDataServerTypes serverType;
            DbServerType = Enum.TryParse(Environment.GetEnvironmentVariable("SBO_DI_SERVER_TYPE"), out serverType)
                ? serverType : BoDataServerTypes.dst_MSSQL2016;
        }

        /// <summary>
        /// Path of the SQLite file that holds the company database.
        /// </summary>
        public string CompanyDB { get; set; }

        /// <summary>
        /// The server type reported to the add-on (dst_HANADB makes the framework translate its SQL); by default the
        /// environment variable SBO_DI_SERVER_TYPE (a member name), else dst_MSSQL2016.
        /// </summary>
        public BoDataServerTypes DbServerType { get; set; }

        public bool Connected
        {
            get { return Db != null; }
        }

        /// <summary>
        /// OADM.CompnyName (the file name when the database is created).
        /// </summary>
        public string CompanyName
        {
            get { return Connected ? Query("SELECT CompnyName FROM OADM").Value(0).ToString() : string.Empty; }
        }

        public int Version
        {
            // This is a fixed number, unlike the DI API, which reports the version that is
            // running.
            get { return 1000190; }
        }

        internal SqliteConnection Db { get; private set; }

        /// <summary>
        /// Opens or creates the SQLite file named by CompanyDB, creates any missing tables and
        /// fills OADM with the file name on first use. The DI API instead logs in to a database
        /// server with the server, user name and password set beforehand, and creates no tables.
        /// </summary>
        public int Connect()
        {
            if (Connected)
            {
                return 0;
            }

            try
            {
                var fullPath = Path.GetFullPath(CompanyDB);
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                var connection = new SqliteConnection("Data Source=" + fullPath);
                connection.Open();
                Db = connection;
                Query(CreateSchemaSql());
                if (Query("SELECT COUNT(*) FROM OADM").Value(0).ToString() == "0")
                {
                    Query("INSERT INTO OADM (CompnyName) VALUES (@p0)", Path.GetFileNameWithoutExtension(fullPath));
                }
                return 0;
            }
            catch (Exception ex)
            {
                if (Db != null)
                {
                    Db.Dispose();
                    Db = null;
                }
                return Fail(-1, "Could not open the company database " + CompanyDB + ": " + ex.Message);
            }
        }

        public object GetBusinessObject(BoObjectTypes objectType)
        {
            if (!Connected)
            {
                throw new COMException("You are not connected to a company", E_FAIL);
            }

            switch (objectType)
            {
                case BoObjectTypes.BoRecordset:
                    return new Recordset(this);
                case BoObjectTypes.BoBridge:
                    return new SBObob(this);
                case BoObjectTypes.oUserObjectsMD:
                    return new UserObjectsMD(this);
                case BoObjectTypes.oUserKeys:
                    return new UserKeysMD(this);
                case BoObjectTypes.oBusinessPartners:
                    return new BusinessPartners(this);
                default:
                    // Only the five types above are made here. The DI API also returns objects
                    // such as documents for other BoObjectTypes members, and those members throw
                    // in this stub.
                    throw new COMException("Business object not supported: " + objectType, E_FAIL);
            }
        }

        public void GetLastError(out int errCode, out string errMsg)
        {
            errCode = _lastErrorCode;
            errMsg = _lastErrorDescription;
        }

        /// <summary>
        /// Records the error and returns its code (for the int results of Add/Update/Remove).
        /// </summary>
        internal int Fail(int code, string message)
        {
            _lastErrorCode = code;
            _lastErrorDescription = message;
            return code;
        }

        /// <summary>
        /// Runs SQL with the values bound as @p0, @p1, ...; errors raise COMException and set the last error.
        /// </summary>
        internal Recordset Query(string sql, params object[] values)
        {
            var recordset = new Recordset(this);
            recordset.Run(sql, values);
            return recordset;
        }

        /// <summary>
        /// Runs the writes in one transaction; 0 on success, else the error code.
        /// </summary>
        internal int Write(Action writes)
        {
            try
            {
                Query("BEGIN");
                try
                {
                    writes();
                    Query("COMMIT");
                }
                catch (COMException)
                {
                    Query("ROLLBACK");
                    throw;
                }
                return 0;
            }
            catch (COMException ex)
            {
                return Fail(-1, ex.Message);
            }
        }

        private static string CreateSchemaSql()
        {
            var sql = new StringBuilder();
            foreach (var table in Tables.Concat(DocumentTables.Select(t => t + " DocEntry:i DocNum:i ObjType CardCode CardName DocDate:d")))
            {
                var parts = table.Split(' ');
                var columns = parts.Skip(1).Select(column =>
                {
                    var typed = column.Split(':');
                    var type = typed.Length == 1 ? "TEXT COLLATE NOCASE" : typed[1] == "i" ? "int" : "datetime";
                    return "[" + typed[0] + "] " + type;
                });
                sql.AppendFormat("CREATE TABLE IF NOT EXISTS [{0}] ({1});\n", parts[0], string.Join(", ", columns.ToArray()));
            }
            sql.Append("CREATE VIEW IF NOT EXISTS sysfiles AS SELECT page_count * (SELECT page_size FROM pragma_page_size()) / 8192.0 AS size FROM pragma_page_count();");
            return sql.ToString();
        }
    }
}
