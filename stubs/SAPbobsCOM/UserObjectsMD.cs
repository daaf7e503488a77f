// Stand-in for the SAP Business One DI API (SAPbobsCOM): user-defined object (UDO) definitions, stored in OUDO, UDO1 and UDO2.
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    /// <summary>
    /// A UDO definition. Add/Update/Remove return 0 on success, else an error code with the company's last error set.
    /// </summary>
    public class UserObjectsMD
    {
        private readonly Company _company;
        private string _loadedCode;

        internal UserObjectsMD(Company company)
        {
            _company = company;
            Code = Name = TableName = LogTableName = string.Empty;
            ObjectType = BoUDOObjType.boud_MasterData;
            ChildTables = new UserObjectMD_ChildTables();
            FindColumns = new UserObjectMD_FindColumns();
        }

        public string Code { get; set; }
        public string Name { get; set; }
        public string TableName { get; set; }
        public string LogTableName { get; set; }
        public BoUDOObjType ObjectType { get; set; }
        public BoYesNoEnum CanCancel { get; set; }
        public BoYesNoEnum CanClose { get; set; }
        public BoYesNoEnum CanDelete { get; set; }
        public BoYesNoEnum CanYearTransfer { get; set; }
        public BoYesNoEnum ManageSeries { get; set; }
        public BoYesNoEnum CanFind { get; set; }
        public BoYesNoEnum CanLog { get; set; }
        public UserObjectMD_ChildTables ChildTables { get; private set; }
        public UserObjectMD_FindColumns FindColumns { get; private set; }

        /// <summary>
        /// Loads the UDO with this code (case-insensitive).
        /// </summary>
        public bool GetByKey(string code)
        {
            var udo = _company.Query("SELECT Code, Name, TYPE, TableName, LogTable, CanCancel, CanClose, CanDelete, CanYearTransfer, " +
                "ManageSeries, CanFind, CanLog FROM OUDO WHERE Code = @p0", code);
            if (udo.RecordCount == 0)
            {
                _company.Fail(-1, "No UDO with the code " + code);
                return false;
            }

            Func<int, string> text = i => udo.Value(i).ToString();
            Func<int, BoYesNoEnum> flag = i => text(i) == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
            _loadedCode = Code = text(0);
            Name = text(1);
            ObjectType = (BoUDOObjType)int.Parse(text(2));
            TableName = text(3);
            LogTableName = text(4);
            CanCancel = flag(5);
            CanClose = flag(6);
            CanDelete = flag(7);
            CanYearTransfer = flag(8);
            ManageSeries = flag(9);
            CanFind = flag(10);
            CanLog = flag(11);
            ChildTables.Lines.Load(_company.Query("SELECT TableName, LogName FROM UDO1 WHERE Code = @p0 ORDER BY SonNum", Code));
            FindColumns.Lines.Load(_company.Query("SELECT ColumnAlias, ColumnDescription FROM UDO2 WHERE Code = @p0 ORDER BY ColumnNumber", Code));
            return true;
        }

        public int Add()
        {
            if (string.IsNullOrEmpty(Code) || string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(TableName))
            {
                return _company.Fail(-1, "Code, Name and TableName of the UDO are required");
            }
            if (!Enum.IsDefined(typeof(BoUDOObjType), ObjectType))
            {
                return _company.Fail(-1, "Invalid UDO object type " + ObjectType);
            }
            if (_company.Query("SELECT Code FROM OUDO WHERE Code = @p0", Code).RecordCount > 0)
            {
                return _company.Fail(-1, "The UDO " + Code + " already exists");
            }
            // Add checks only the required fields, the object type and a duplicate code. The DI
            // API also rejects a TableName that is not an existing user table, but this stub
            // stores it as given.
            return Save(Code, true);
        }

        public int Update()
        {
            return _loadedCode == null ? _company.Fail(-1, "Call GetByKey before Update") : Save(_loadedCode, false);
        }

        public int Remove()
        {
            if (_loadedCode == null)
            {
                return _company.Fail(-1, "Call GetByKey before Remove");
            }
            return _company.Write(() =>
            {
                foreach (var table in new[] { "OUDO", "UDO1", "UDO2" })
                {
                    _company.Query("DELETE FROM " + table + " WHERE Code = @p0", _loadedCode);
                }
                _loadedCode = null;
            });
        }

        private int Save(string code, bool insert)
        {
            return _company.Write(() =>
            {
                Func<BoYesNoEnum, string> yn = x => x == BoYesNoEnum.tYES ? "Y" : "N";
                var values = new object[] { code, Name, ((int)ObjectType).ToString(), TableName, LogTableName ?? string.Empty, yn(CanCancel), yn(CanClose),
                    yn(CanDelete), yn(CanYearTransfer), yn(ManageSeries), yn(CanFind), yn(CanLog) };
                _company.Query(insert
                    ? "INSERT INTO OUDO (Code, Name, TYPE, TableName, LogTable, CanCancel, CanClose, CanDelete, CanYearTransfer, ManageSeries, CanFind, CanLog) " +
                      "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)"
                    : "UPDATE OUDO SET Name = @p1, TYPE = @p2, TableName = @p3, LogTable = @p4, CanCancel = @p5, CanClose = @p6, CanDelete = @p7, " +
                      "CanYearTransfer = @p8, ManageSeries = @p9, CanFind = @p10, CanLog = @p11 WHERE Code = @p0", values);
                _company.Query("DELETE FROM UDO1 WHERE Code = @p0", code);
                _company.Query("DELETE FROM UDO2 WHERE Code = @p0", code);
                int number = 0;
                foreach (var line in ChildTables.Lines.Filled.ToList())
                {
                    _company.Query("INSERT INTO UDO1 (Code, SonNum, TableName, LogName) VALUES (@p0, @p1, @p2, @p3)", code, ++number, line[0], line[1]);
                }
                number = 0;
                foreach (var line in FindColumns.Lines.Filled.ToList())
                {
                    _company.Query("INSERT INTO UDO2 (Code, ColumnNumber, ColumnAlias, ColumnDescription) VALUES (@p0, @p1, @p2, @p3)", code, ++number, line[0], line[1]);
                }
                _loadedCode = code;
            });
        }
    }

    /// <summary>
    /// The child tables (UDO1) of a UDO.
    /// </summary>
    public class UserObjectMD_ChildTables
    {
        internal readonly Lines Lines = new Lines(2);

        internal UserObjectMD_ChildTables()
        {
        }

        public int Count
        {
            get { return Lines.Count; }
        }

        public string TableName
        {
            get { return Lines.Current[0]; }
            set { Lines.Current[0] = value ?? string.Empty; }
        }

        public string LogTableName
        {
            get { return Lines.Current[1]; }
            set { Lines.Current[1] = value ?? string.Empty; }
        }

        public void SetCurrentLine(int LineNum)
        {
            Lines.SetCurrentLine(LineNum);
        }

        public void Add()
        {
            Lines.Add();
        }
    }

    /// <summary>
    /// The find columns (UDO2) of a UDO.
    /// </summary>
    public class UserObjectMD_FindColumns
    {
        internal readonly Lines Lines = new Lines(2);

        internal UserObjectMD_FindColumns()
        {
        }

        public string ColumnAlias
        {
            get { return Lines.Current[0]; }
            set { Lines.Current[0] = value ?? string.Empty; }
        }

        public string ColumnDescription
        {
            get { return Lines.Current[1]; }
            set { Lines.Current[1] = value ?? string.Empty; }
        }

        public void Add()
        {
            Lines.Add();
        }
    }
}
