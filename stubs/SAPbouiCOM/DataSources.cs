// Stand-in for the SAP Business One client's UI API (SAPbouiCOM): the data sources and data tables of a form.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    public class DataSource
    {
        internal DataSource(Form form)
        {
            UserDataSources = new UserDataSources(form);
            DBDataSources = new DBDataSources(form);
            DataTables = new DataTables(form);
        }

        public UserDataSources UserDataSources { get; }
        public DBDataSources DBDataSources { get; }
        public DataTables DataTables { get; }
    }

    /// <summary>A list with lookup by 0-based position or by name; a missing entry throws COMException.</summary>
    public abstract class NamedList<T> where T : class
    {
        private readonly Form _form;
        private readonly string _what;

        internal NamedList(Form form, string what)
        {
            _form = form;
            _what = what;
        }

        internal List<T> List { get; } = new List<T>();

        public int Count => List.Count;

        public T Item(object Index)
        {
            var entry = Index is int ? List.ElementAtOrDefault((int)Index) : Find(Index as string);
            if (entry == null)
                throw Application.Error(_what + " - Not found");
            return entry;
        }

        internal T Find(string name)
        {
            return List.FirstOrDefault(x => string.Equals(NameOf(x), name, StringComparison.OrdinalIgnoreCase));
        }

        internal abstract string NameOf(T entry);

        internal T AddNew(string name, T entry)
        {
            _form?.Check();
            if (Find(name) != null)
                throw Application.Error(_what + " - Already exists");
            List.Add(entry);
            return entry;
        }
    }

    public class UserDataSources : NamedList<UserDataSource>
    {
        internal UserDataSources(Form form) : base(form, "Data Source")
        {
        }

        /// <summary>
        /// Length is ignored in this stub; in the client it sets the data source's length.
        /// </summary>
        public UserDataSource Add(string UID, BoDataType DataType, int Length = 0)
        {
            return AddNew(UID, new UserDataSource { UID = UID, DataType = DataType });
        }

        internal override string NameOf(UserDataSource entry) => entry.UID;
    }

    public class UserDataSource
    {
        public string UID { get; internal set; }
        public BoDataType DataType { get; internal set; }
        public string ValueEx { get; set; } = "";
    }

    public class DBDataSources : NamedList<DBDataSource>
    {
        internal DBDataSources(Form form) : base(form, "Data Source")
        {
        }

        /// <summary>
        /// Any table name is accepted here, unlike the client, which binds the data source to that
        /// table of the company database.
        /// </summary>
        public DBDataSource Add(string TableName)
        {
            return AddNew(TableName, new DBDataSource { TableName = TableName });
        }

        internal override string NameOf(DBDataSource entry) => entry.TableName;
    }

    /// <summary>Records of a table as field name to text; Offset is the current record.</summary>
    public class DBDataSource
    {
        private readonly List<Dictionary<string, string>> _records = new List<Dictionary<string, string>>();

        public string TableName { get; internal set; }
        public int Offset { get; set; }

        public string GetValue(object Index, int RecordNumber)
        {
            string value;
            return RecordNumber < _records.Count && _records[RecordNumber].TryGetValue(Convert.ToString(Index), out value) ? value : "";
        }

        /// <summary>
        /// Writing past the last record adds empty records up to it in this stub; the client's data
        /// source adds records through InsertRecord instead.
        /// </summary>
        public void SetValue(object Index, int RecordNumber, string NewVal)
        {
            while (_records.Count <= RecordNumber)
                _records.Add(new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));
            _records[RecordNumber][Convert.ToString(Index)] = NewVal ?? "";
        }

        internal string GetCurrent(string field) => GetValue(field, Offset);

        internal void SetCurrent(string field, string value) => SetValue(field, Offset, value);
    }

    public class DataTables : NamedList<DataTable>
    {
        internal DataTables(Form form) : base(form, "Data Table")
        {
        }

        public DataTable Add(string UID)
        {
            return AddNew(UID, new DataTable(UID));
        }

        internal override string NameOf(DataTable entry) => entry.UniqueID;
    }

    public class DataTable
    {
        private readonly List<Dictionary<string, object>> _rows = new List<Dictionary<string, object>>();

        internal DataTable(string uid)
        {
            UniqueID = uid;
            Columns = new DataColumns();
            Rows = new DataRows(_rows);
        }

        public string UniqueID { get; }
        public DataColumns Columns { get; }
        public DataRows Rows { get; }

        public void SetValue(object Column, int rowIndex, object Value)
        {
            Row(rowIndex)[Columns.Item(Column).Name] = Value;
        }

        public object GetValue(object Column, int rowIndex)
        {
            object value;
            return Row(rowIndex).TryGetValue(Columns.Item(Column).Name, out value) ? value : "";
        }

        private Dictionary<string, object> Row(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= _rows.Count)
                throw Application.Error("Data Table - Row out of range");
            return _rows[rowIndex];
        }
    }

    public class DataColumns : NamedList<DataColumn>
    {
        internal DataColumns() : base(null, "Data Table Column")
        {
        }

        /// <summary>
        /// The field type and MaxLength are ignored here; the client gives the column that type and
        /// length.
        /// </summary>
        public DataColumn Add(string UID, BoFieldsType ColFieldType, int MaxLength = 0)
        {
            return AddNew(UID, new DataColumn { Name = UID });
        }

        internal override string NameOf(DataColumn entry) => entry.Name;
    }

    public class DataColumn
    {
        public string Name { get; internal set; }
    }

    public class DataRows
    {
        private readonly List<Dictionary<string, object>> _rows;

        internal DataRows(List<Dictionary<string, object>> rows)
        {
            _rows = rows;
        }

        public int Count => _rows.Count;

        public void Add(int Count = 1)
        {
            for (var i = 0; i < Count; i++)
                _rows.Add(new Dictionary<string, object>());
        }
    }

    /// <summary>
    /// Empty in this stub, unlike the client's collection, which has members such as Add, Item and
    /// Count.
    /// </summary>
    public class ChooseFromListCollection
    {
    }
}
