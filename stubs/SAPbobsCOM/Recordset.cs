// Stand-in for the SAP Business One DI API (SAPbobsCOM): the recordset, which runs SQL on the SQLite company database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Mono.Data.Sqlite;

namespace SAPbobsCOM
{
    /// <summary>
    /// Runs a statement and keeps all result rows in memory; the cursor starts on the first row.
    /// </summary>
    public class Recordset
    {
        private const string XmlNamespace = "http://www.sap.com/SBO/SDK/DI";
        private static readonly DateTime BlankDate = new DateTime(1899, 12, 30);

        private readonly Company _company;
        private string[] _names = new string[0];
        private List<object[]> _rows = new List<object[]>();
        private int _position;

        internal Recordset(Company company)
        {
            _company = company;
        }

        public int RecordCount
        {
            get { return _rows.Count; }
        }

        /// <summary>
        /// The columns; each Field reads the row under the cursor.
        /// </summary>
        public Fields Fields
        {
            get { return new Fields(this); }
        }

        public Command Command
        {
            get { return new Command(); }
        }

        internal string[] Names
        {
            get { return _names; }
        }

        public void DoQuery(string QueryStr)
        {
            Run(ToSqlite(QueryStr), new object[0]);
        }

        public void MoveNext()
        {
            if (_position < _rows.Count)
            {
                _position++;
            }
        }

        public void MovePrevious()
        {
            if (_position > 0)
            {
                _position--;
            }
        }

        public void MoveFirst()
        {
            _position = 0;
        }

        public void MoveLast()
        {
            _position = Math.Max(0, _rows.Count - 1);
        }

        public string GetAsXML()
        {
            return GetFixedXML(RecordsetXMLModeEnum.rxmData);
        }

        /// <summary>
        /// All rows as Recordset/Rows/Row/Fields/Field(Alias, Value), whatever the cursor position.
        /// </summary>
        public string GetFixedXML(RecordsetXMLModeEnum mode)
        {
            XNamespace ns = XmlNamespace;
            var root = new XElement(ns + "Recordset", new XElement(ns + "Rows", _rows.Select(row =>
                new XElement(ns + "Row", new XElement(ns + "Fields", _names.Select((name, i) =>
                    new XElement(ns + "Field", new XElement(ns + "Alias", name), new XElement(ns + "Value", ToXmlText(row[i]))))))).ToArray()));
            return "<?xml version=\"1.0\" encoding=\"UTF-16\"?>" + Environment.NewLine + root;
        }

        public void SaveToFile(string FileName)
        {
            File.WriteAllText(FileName, GetAsXML(), Encoding.Unicode);
        }

        /// <summary>
        /// Writes the XML to the named file, or returns it in the argument when the name is empty.
        /// </summary>
        public void SaveXML(ref string FileName)
        {
            if (string.IsNullOrEmpty(FileName))
            {
                FileName = GetAsXML();
            }
            else
            {
                SaveToFile(FileName);
            }
        }

        /// <summary>
        /// The value of a column in the row under the cursor; "" past the end.
        /// </summary>
        internal object Value(int column)
        {
            return _position < _rows.Count ? _rows[_position][column] : string.Empty;
        }

        /// <summary>
        /// Executes SQLite SQL with @p0, @p1, ... bound to values and reads every row.
        /// </summary>
        internal void Run(string sql, object[] values)
        {
            if (!_company.Connected)
            {
                throw new COMException("You are not connected to a company", Company.E_FAIL);
            }

            try
            {
                using (var command = new SqliteCommand(sql, _company.Db))
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    }
                    using (var reader = command.ExecuteReader())
                    {
                        var names = new string[reader.FieldCount];
                        var types = new string[reader.FieldCount];
                        for (int i = 0; i < names.Length; i++)
                        {
                            names[i] = reader.GetName(i);
                            types[i] = (reader.GetDataTypeName(i) ?? string.Empty).ToLowerInvariant();
                        }
                        var rows = new List<object[]>();
                        while (reader.Read())
                        {
                            rows.Add(Enumerable.Range(0, names.Length).Select(i => ReadValue(reader, i, types[i])).ToArray());
                        }
                        _names = names;
                        _rows = rows;
                        _position = 0;
                    }
                }
            }
            catch (SqliteException ex)
            {
                _company.Fail(-1, ex.Message);
                throw new COMException(ex.Message, Company.E_FAIL);
            }
        }

        /// <summary>
        /// SAP-like values: string, int, double or DateTime; NULL becomes "", 0, 0.0 or 30 Dec 1899 by declared type.
        /// </summary>
        private static object ReadValue(SqliteDataReader reader, int i, string type)
        {
            bool isDate = type.Contains("date") || type.Contains("time");
            bool isInt = type.Contains("int");
            bool isReal = type.Contains("num") || type.Contains("dec") || type.Contains("real") || type.Contains("floa") || type.Contains("doub");
            if (reader.IsDBNull(i))
            {
                return isDate ? BlankDate : isInt ? 0 : isReal ? (object)0.0 : string.Empty;
            }

            object value;
            try
            {
                value = reader.GetValue(i);
            }
            catch (FormatException)
            {
                value = reader.GetString(i);
            }

            if (value is long || value is int || value is short || value is byte)
            {
                long number = Convert.ToInt64(value);
                return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
            }
            if (value is decimal || value is float)
            {
                return Convert.ToDouble(value);
            }
            return value;
        }

        private static string ToXmlText(object value)
        {
            if (value is DateTime)
            {
                var date = (DateTime)value;
                return date == BlankDate ? string.Empty : date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            }
            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            var isoDate = Regex.Match(text, @"^(\d{4})-(\d{2})-(\d{2})([ T]00:00:00(\.0+)?)?$");
            return isoDate.Success ? isoDate.Groups[1].Value + isoDate.Groups[2].Value + isoDate.Groups[3].Value : text;
        }

        /// <summary>
        /// T-SQL to SQLite: drops the N of N'..' literals (outside quotes and brackets).
        /// </summary>
        private static string ToSqlite(string sql)
        {
            var result = new StringBuilder(sql.Length);
            char quote = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c == '\'' || c == '"' || c == '`')
                {
                    quote = c;
                }
                else if (c == '[')
                {
                    quote = ']';
                }
                else if ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''
                    && (i == 0 || !(char.IsLetterOrDigit(sql[i - 1]) || sql[i - 1] == '_' || sql[i - 1] == '@' || sql[i - 1] == '$')))
                {
                    continue;
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }

    /// <summary>
    /// The columns of a recordset, by 0-based index or by name (case-insensitive).
    /// </summary>
    public class Fields
    {
        private readonly Recordset _recordset;

        internal Fields(Recordset recordset)
        {
            _recordset = recordset;
        }

        public int Count
        {
            get { return _recordset.Names.Length; }
        }

        public Field Item(object Index)
        {
            var names = _recordset.Names;
            int column = Index is string
                ? Array.FindIndex(names, n => string.Equals(n, (string)Index, StringComparison.OrdinalIgnoreCase))
                : Convert.ToInt32(Index, CultureInfo.InvariantCulture);
            if (column < 0 || column >= names.Length)
            {
                throw new COMException("Item - The field " + Index + " was not found", Company.E_FAIL);
            }
            return new Field(_recordset, column);
        }
    }

    /// <summary>
    /// A column; Value follows the recordset's cursor and is never null.
    /// </summary>
    public class Field
    {
        private readonly Recordset _recordset;
        private readonly int _column;

        internal Field(Recordset recordset, int column)
        {
            _recordset = recordset;
            _column = column;
        }

        public object Value
        {
            get { return _recordset.Value(_column); }
        }
    }

    /// <summary>
    /// Stored procedure command of a recordset; the code uses only the type.
    /// </summary>
    public class Command
    {
        internal Command()
        {
        }
    }

    /// <summary>
    /// T-SQL's ISNUMERIC(x): 1 when the value is a number or text that parses as one, else 0.
    /// </summary>
    [SqliteFunction(Name = "ISNUMERIC", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class IsNumericFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            var value = args[0];
            if (value is long || value is double)
            {
                return 1;
            }
            double number;
            return value is string && double.TryParse(((string)value).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? 1 : 0;
        }
    }
}
