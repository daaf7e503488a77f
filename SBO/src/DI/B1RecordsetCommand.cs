using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SBO.DI
{
    /// <summary>
    /// SQL with @name parameters whose values are put into the SQL as escaped literals before it runs.
    /// </summary>
    public class B1RecordsetCommand
    {
        private readonly StringBuilder _sql;

        public B1RecordsetCommand(StringBuilder sql)
        {
            _sql = sql;
            Parameters = new List<B1RecordsetCommandParameter>();
        }

        public List<B1RecordsetCommandParameter> Parameters { get; set; }

        /// <summary>
        /// Returns the SQL with every @name of a parameter replaced by its value as a literal. Whole names
        /// are matched (ignoring case); text inside '..', "..", and [..] (e.g. [@USERTABLE]) is left as it is.
        /// </summary>
        public StringBuilder GetSqlToExecute()
        {
            var sql = _sql.ToString();
            var result = new StringBuilder(sql.Length);
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == '\'' || c == '"' || c == '[')
                {
                    int end = FindQuoteEnd(sql, i);
                    result.Append(sql, i, end - i + 1);
                    i = end + 1;
                }
                else if (c == '@' && (i == 0 || !IsNameChar(sql[i - 1])))
                {
                    int end = i + 1;
                    while (end < sql.Length && IsNameChar(sql[end]))
                    {
                        end++;
                    }

                    string name = sql.Substring(i + 1, end - i - 1);
                    var parameter = Parameters == null ? null : Parameters.FirstOrDefault(p =>
                        string.Equals(p.Name.TrimStart('@'), name, StringComparison.OrdinalIgnoreCase));
                    result.Append(parameter == null ? sql.Substring(i, end - i) : ToSqlLiteral(parameter.Value));
                    i = end;
                }
                else
                {
                    result.Append(c);
                    i++;
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the SQL with the parameters put in.
        /// </summary>
        internal static B1Recordset Query(QueryParsingOptions options, string sql, params B1RecordsetCommandParameter[] parameters)
        {
            return B1Recordset.DoQuery(new B1RecordsetCommand(new StringBuilder(sql)) { Parameters = parameters.ToList() }.GetSqlToExecute(), options);
        }

        /// <summary>
        /// Index of the character that closes the quoted text starting at start ('..', "..", [..]);
        /// a doubled closing character belongs to the text. Unclosed text runs to the end.
        /// </summary>
        internal static int FindQuoteEnd(string sql, int start)
        {
            char close = sql[start] == '[' ? ']' : sql[start];
            int i = start + 1;
            while (i < sql.Length)
            {
                if (sql[i] == close)
                {
                    if (i + 1 < sql.Length && sql[i + 1] == close)
                    {
                        i += 2;
                        continue;
                    }

                    return i;
                }

                i++;
            }

            return sql.Length - 1;
        }

        internal static bool IsNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$';
        }

        private static string ToSqlLiteral(object value)
        {
            if (value == null || value is DBNull)
            {
                return "NULL";
            }

            if (value is bool)
            {
                return (bool)value ? "N'Y'" : "N'N'";
            }

            if (value is Enum)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }

            if (value is DateTime)
            {
                return "'" + ((DateTime)value).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'";
            }

            var typeCode = Type.GetTypeCode(value.GetType());
            if (typeCode >= TypeCode.SByte && typeCode <= TypeCode.Decimal)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            return "N'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
        }
    }
}
