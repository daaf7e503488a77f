using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using SBO.Businesslogic;

namespace SBO.DI
{
    /// <summary>
    /// Base class for Business One B1Recordset
    /// </summary>
    [Obsolete("DEV:20140405 - Candidate for deletion. Please contact maintainer@company.example if you see this message")]
    public class B1XmlRecordset
    {
        public List<B1XmlRecordsetRow> Rows { get; private set; }

        /// <summary>
        /// Index of the current row. Nothing bounds it, so MoveNext past the end or MovePrevious
        /// before the start leaves an index that makes the getters throw.
        /// </summary>
        private int _counter;

        /// <summary>
        /// Executes a SQL query. The query may run against the Application or CompanyService depending on settings.
        /// </summary>
        /// <param name="sql"></param>
        public B1XmlRecordset(StringBuilder sql)
            : this(sql.ToString())
        {
        }

        /// <summary>
        /// Executes a SQL query. The query may run against the Application or CompanyService depending on settings.
        /// </summary>
        /// <param name="sql"></param>
        public B1XmlRecordset(string sql)
        {
            // Any failure while querying or parsing comes back as a plain Exception that carries
            // the SQL text and only the inner message. The original exception type and stack trace
            // are not kept.
            try
            {
                _counter = 0;
                Rows = new List<B1XmlRecordsetRow>();

                var innerRecordset = new B1Recordset(sql);
                // The data-only XML mode returns just the rows and their field values. Parsing
                // that text decouples the rows from the inner DI recordset once the loop finishes.
                var xml = innerRecordset.InnerRecordset.GetFixedXML(SAPbobsCOM.RecordsetXMLModeEnum.rxmData);
                XDocument doc = XDocument.Parse(xml);

                // Rows and fields are looked up by name in the SDK's DI XML namespace. An element
                // in any other namespace would be skipped without error.
                var rows = doc.Descendants(XName.Get("Row", "http://www.sap.com/SBO/SDK/DI"));

                foreach (XElement row in rows)
                {
                    var fields = row.Descendants(XName.Get("Field", "http://www.sap.com/SBO/SDK/DI"));

                    var values = new Dictionary<string, string>();
                    foreach (var field in fields)
                    {
                        // Element(...) returns null when Alias or Value is missing, so a field
                        // without either child throws here and the whole query fails.
                        var name = field.Element(XName.Get("Alias", "http://www.sap.com/SBO/SDK/DI")).Value;
                        var value = field.Element(XName.Get("Value", "http://www.sap.com/SBO/SDK/DI")).Value;

                        // Keys are stored upper-cased so lookups ignore case. The row getters
                        // upper-case the requested name too.
                        string finalName = name.ToUpperInvariant();

                        // Two columns with the same alias, such as two "Code" columns from a join,
                        // both stay in the row. The first keeps the plain name and later ones get
                        // a random GUID suffix, so only the first can be read by name.
                        if (!values.ContainsKey(finalName))
                        {
                            values.Add(finalName, value);
                        }
                        else
                        {
                            // The suffix is random, so the second column's key cannot be
                            // predicted. It can only be reached through GetFieldUids or the int
                            // indexer.
                            string nameThatWontConflict = string.Format("{0}_{1}", finalName, Guid.NewGuid());
                            values.Add(nameThatWontConflict, value);
                        }
                    }

                    Rows.Add(new B1XmlRecordsetRow(values));
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not execute SQL: " + sql + " (" + ex.Message + ")");
            }
            finally
            {
                // A full collection runs after every query, successful or not. The same pattern
                // elsewhere is noted as working around a DI problem with heavy data retrieval.
                GC.Collect();
            }
        }

        /// <summary>
        /// Returns the field value as a string
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public string GetValueAsString(string fieldName)
        {
            // Reads from the current row. It throws ArgumentOutOfRangeException when EoF is true
            // or the recordset is empty.
            return Rows[_counter].GetValueAsString(fieldName.ToUpperInvariant());
        }

        /// <summary>
        /// Returns the field value as a boolean
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public bool GetValueAsBoolean(string fieldName)
        {
            // Only the exact upper-case "Y" counts as true. "y", "N", an empty value or anything
            // else gives false.
            return GetValueAsString(fieldName) == "Y";
        }

        /// <summary>
        /// Returns the field value as a DateTime
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public DateTime GetValueAsDateTime(string fieldName)
        {
            // The date field is expected as yyyyMMdd, for example "20240131" gives 31 Jan 2024.
            // Any other shape makes ParseExact throw FormatException.
            string str = GetValueAsString(fieldName);
            if (string.IsNullOrEmpty(str))
            {
                // An empty value maps to 30 Dec 1899 rather than MinValue. GetValueAsDateTimeEx is
                // the variant that returns MinValue.
                return new DateTime(1899, 12, 30);
            }

            return DateTime.ParseExact(str, "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the field value as a DateTime
        /// DateTime.MinValue is set as default
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public DateTime GetValueAsDateTimeEx(string fieldName)
        {
            string str = GetValueAsString(fieldName);
            if (string.IsNullOrEmpty(str))
            {
                return DateTime.MinValue;
            }

            return DateTime.ParseExact(str, "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the field value as an integer
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public int GetValueAsInteger(string fieldName)
        {
            // An empty value gives 0, as in the row-level GetValueAsInteger. Parsing uses the
            // current culture, not invariant.
            string val = GetValueAsString(fieldName);
            return string.IsNullOrEmpty(val) ? 0 : Convert.ToInt32(val);
        }

        /// <summary>
        /// Returns the field value as a double
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public double GetValueAsDouble(string fieldName)
        {
            // An empty value gives 0, as in the row-level version. Invariant culture means "1.5"
            // reads as 1.5 whatever the thread culture.
            string val = GetValueAsString(fieldName);
            return string.IsNullOrEmpty(val) ? 0 : Convert.ToDouble(val, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the field value as a decimal
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public decimal GetValueAsDecimal(string fieldName)
        {
            // Parsed from the text as a decimal, so no digits are lost through a double. An empty
            // value gives 0, as in GetValueAsDouble.
            string val = GetValueAsString(fieldName);
            return string.IsNullOrEmpty(val) ? 0 : decimal.Parse(val, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the field value as a B1Time
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public B1Time GetValueAsB1Time(string fieldName)
        {
            // Left-pads to four characters so an hhmm value without its leading zero still parses.
            // For example "930" becomes "0930".
            return new B1Time(GetValueAsString(fieldName).PadLeft(4, '0'));
        }

        public bool EoF
        {
            get
            {
                // True past the last row and on an empty recordset. Reading while this is true
                // throws.
                return Rows.Count == _counter;
            }
        }

        public bool BoF
        {
            get
            {
                // This lock and the one in RecordCount are the only locks. MoveNext, MovePrevious
                // and EoF do not lock, so the cursor is not synchronized between threads.
                lock (this)
                {
                    return _counter == 0;
                }
            }
        }

        public int RecordCount
        {
            get
            {
                lock (this)
                {
                    return Rows.Count;
                }
            }
        }

        public void MoveNext()
        {
            _counter++;
        }

        public void MovePrevious()
        {
            _counter--;
        }

        public void MoveFirst()
        {
            _counter = 0;
        }

        public void MoveLast()
        {
            // Stands on the last row, as B1Recordset.MoveLast does (0 when there are no rows).
            _counter = Math.Max(Rows.Count - 1, 0);
        }

        public static B1XmlRecordset DoQuery(string sql)
        {
            return new B1XmlRecordset(sql);
        }

        public static B1XmlRecordset DoQuery(StringBuilder sql)
        {
            return new B1XmlRecordset(sql);
        }

        public int FieldsCount
        {
            get
            {
                // The count is taken from the first row only. Rows that hold duplicated aliases
                // can differ from one another.
                if (Rows.Count == 0) return 0;

                return Rows.First().GetFieldCount();
            }
        }

        /// <summary>
        /// Returns an array of a single value with the values. This is formatted as string as default
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static string[] GetArrayAsStrings(string sql)
        {
            try
            {
                var result = new List<string>();

                var rs = new B1XmlRecordset(sql);

                foreach (B1XmlRecordsetRow element in rs.Rows)
                {
                    // Takes the first key of each row's dictionary as the single column. For a
                    // small select that is typically the first selected column, but Dictionary
                    // enumeration order is not guaranteed.
                    var uid = element.GetFieldUids().First();
                    // A row with no fields makes First() throw InvalidOperationException.
                    result.Add(element.GetValueAsString(uid));
                }
                
                return result.ToArray();
            }
            finally
            {
                GC.Collect();
            }
        }

        public static int[] GetArrayAsIntegers(string sql)
        {
            // Empty strings become 0. Any other non-numeric text throws FormatException.
            return GetArrayAsStrings(sql).Select(x => x != string.Empty ? Convert.ToInt32(x, CultureInfo.InvariantCulture) : 0).ToArray();
        }

        public static double[] GetArrayAsDoubles(string sql)
        {
            return GetArrayAsStrings(sql).Select(x => x != string.Empty ? Convert.ToDouble(x, CultureInfo.InvariantCulture) : 0).ToArray();
        }

        /// <summary>
        /// Gets a single value as a string
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static string GetStringValueFromSQL(string sql)
        {
            var rs = new B1XmlRecordset(sql);

            // No rows gives an empty string, so callers treat a missing row and an empty value the
            // same way.
            if (rs.RecordCount == 0)
            {
                return string.Empty;
            }

            var uid = rs.Rows[0].GetFieldUids().First();
            return rs.GetValueAsString(uid);
        }

        public static B1Time GetB1TimeValueFromSql(string sql)
        {
            string str = GetStringValueFromSQL(sql);

            if (!string.IsNullOrEmpty(str))
            {
                // A value is padded to four digits before building the time, for example "45"
                // becomes "0045". An empty value or no row gives 00:00.
                return new B1Time(str.PadLeft(4, '0'));
            }

            return new B1Time(0, 0);
        }

        public static int GetIntegerValueFromSQL(string sql)
        {
            string str = GetStringValueFromSQL(sql);

            if (!string.IsNullOrEmpty(str))
            {
                return Convert.ToInt32(str, CultureInfo.InvariantCulture);
            }

            return 0;
        }

        public static double GetDoubleValueFromSQL(string sql)
        {
            string str = GetStringValueFromSQL(sql);

            if (!string.IsNullOrEmpty(str))
            {
                return Convert.ToDouble(str, CultureInfo.InvariantCulture);
            }

            return 0;
        }

        /// <summary>
        /// Gets a single value as a DateTime
        /// </summary>
        /// <param name="sql"></param>
        /// <returns>The default DateTime is DateTime.MinValue</returns>
        public static DateTime GetDateTimeValueFromSQL(string sql)
        {
            var rs = new B1XmlRecordset(sql);

            if (rs.RecordCount == 0)
            {
                return DateTime.MinValue;
            }

            var uid = rs.Rows[0].GetFieldUids().First();
            // Uses the non-Ex getter, so an empty value returns 30 Dec 1899 while no row at all
            // returns MinValue. This doesn't match the summary above.
            return rs.GetValueAsDateTime(uid);
        }

        /// <summary>
        /// Gets a single value as a DateTime
        /// </summary>
        /// <param name="sql"></param>
        /// <returns>The default DateTime is DateTime.MinValue</returns>
        public static DateTime GetDateTimeValueFromSQLEx(string sql)
        {
            var rs = new B1XmlRecordset(sql);

            if (rs.RecordCount == 0)
            {
                return DateTime.MinValue;
            }

            var uid = rs.Rows[0].GetFieldUids().First();
            // The Ex getter returns MinValue for both an empty value and no row.
            return rs.GetValueAsDateTimeEx(uid);
        }

        public B1XmlRecordsetField this[string fieldName]
        {
            get
            {
                // Both indexers read the row at the cursor and return a new snapshot. Setting
                // Value on the field does not change the row.
                var row = Rows[_counter];
                return new B1XmlRecordsetField(fieldName, row.GetValueAsString(fieldName));
            }
        }

        public B1XmlRecordsetField this[int index]
        {
            get
            {
                var row = Rows[_counter];
                // The index follows dictionary key order, which includes any GUID-suffixed
                // duplicate names.
                var fieldName = row.GetFieldUids()[index];
                return new B1XmlRecordsetField(fieldName, row.GetValueAsString(fieldName));
            }
        }

        /// <summary>
        /// Gets next auto code on a user table. Will throw an exception if user table name is not in proper format [@TABLENAME]
        /// </summary>
        public static int GetNextAutoCode(string userTable)
        {
            // Only checks the "[@" prefix. The rest of the name goes into the SQL unchanged.
            if(!userTable.StartsWith("[@")) 
            {
                throw new Exception("When calling getNextAutoCode the table must be written [@TABLENAME]: " + userTable);
            }
            // MAX(code)+1 depends on Code converting to a number. On an empty table MAX is NULL,
            // which comes back empty and gives 0. Two callers that run at the same time can get
            // the same code.
            return GetIntegerValueFromSQL("SELECT MAX(code)+1 as nextcode FROM " + userTable);
        }

        /// <summary>
        /// Gets next auto code on a user table as string with leading zeroes. Will throw an exception if user table name is not in proper format [@TABLENAME]
        /// </summary>
        public static string GetNextAutoCodeWithLeadingZeroes(string userTable)
        {
            return AddZeroesToNextCode(GetNextAutoCode(userTable));
        }

        /// <summary>
        /// Pads to at least eight digits, for example 42 becomes "00000042". Longer numbers are
        /// returned as they are. A negative number gets its zeros before the minus sign.
        /// </summary>
        public static string AddZeroesToNextCode(int nextCode)
        {
            string code = nextCode.ToString();
            while (code.Length < 8) code = "0" + code;
            return code;
        }

        /// <summary>
        /// Each property runs a new query every time it is read. Most return the columns aliased as
        /// Code and Name so callers can bind them the same way. The payment-method and user lists
        /// keep their raw column names.
        /// </summary>
        public struct Lists
        {
            /// <summary>
            ///  Gets list of Length And Width  Unit of Measures (UoM)
            /// </summary>
            public static B1XmlRecordset LengthAndWidthUoM
            {
                get { return DoQuery("SELECT UnitCode AS Code, UnitName AS Name FROM OLGT ORDER BY UnitCode"); }
            }


            /// <summary>
            /// Gets list of Weight Unit of Measures (UoM)
            /// </summary>
            public static B1XmlRecordset WeightUoM
            {
                get { return DoQuery("SELECT UnitCode AS Code, UnitName AS Name FROM OWGT ORDER BY UnitCode"); }
            }

            /// <summary>
            /// Gets inventory cycles
            /// </summary>
            public static B1XmlRecordset InventoryCycles
            {
                get { return DoQuery("SELECT Code, Name FROM OCYC"); }
            }

            /// <summary>
            /// Gets pricelist
            /// </summary>
            public static B1XmlRecordset Pricelists
            {
                get { return DoQuery("SELECT ListNum AS Code, ListName AS Name FROM OPLN"); }
            }

            /// <summary>
            /// Gets territories
            /// </summary>
            public static B1XmlRecordset Territories
            {
                get { return DoQuery("SELECT territryID AS Code, descript AS Name FROM OTER ORDER BY territryID"); }
            }

            /// <summary>
            /// Gets customs groups
            /// </summary>
            public static B1XmlRecordset CustomsGroups
            {
                get { return DoQuery("SELECT CstGrpCode AS Code, CstGrpName AS Name FROM OARG ORDER BY CstGrpCode"); }
            }

            /// <summary>
            /// Gets BP properties
            /// </summary>
            public static B1XmlRecordset BpProperties
            {
                get { return DoQuery("SELECT GroupCode AS Code, GroupName AS Name FROM OCQG ORDER BY GroupCode"); }
            }

            /// <summary>
            /// Gets item properties
            /// </summary>
            public static B1XmlRecordset ItemProperties
            {
                get { return DoQuery("SELECT ItmsTypCod AS Code, ItmsGrpNam AS Name FROM OITG ORDER BY ItmsTypCod"); }
            }

            /// <summary>
            /// Gets user query groups
            /// </summary>
            public static B1XmlRecordset UserQueryGroups
            {
                get { return DoQuery("SELECT CategoryId AS Code, CatName AS Name FROM OQCN"); }
            }

            /// <summary>
            /// Gets holidays
            /// </summary>
            public static B1XmlRecordset Holidays
            {
                get { return DoQuery("SELECT HldCode AS Code, HldCode AS Name FROM OHLD"); }
            }

            /// <summary>
            /// Gets dunning terms
            /// </summary>
            public static B1XmlRecordset DunningTerms
            {
                get { return DoQuery("SELECT TermCode AS Code, TermName AS Name FROM ODUT"); }
            }

            /// <summary>
            /// Gets G/L accounts
            /// </summary>
            public static B1XmlRecordset GlAccounts
            {
                get { return DoQuery("SELECT AcctCode AS Code, AcctName AS Name FROM OACT"); }
            }

            /// <summary>
            /// Gets Countries
            /// </summary>
            public static B1XmlRecordset Countries
            {
                get { return DoQuery("SELECT Code, Name FROM OCRY"); }
            }

            /// <summary>
            /// Gets business partners
            /// </summary>
            public static B1XmlRecordset BusinessPartners
            {
                get { return DoQuery("SELECT CardCode AS Code, CardName AS Name FROM OCRD"); }
            }

            /// <summary>
            /// Gets Customers
            /// </summary>
            public static B1XmlRecordset Customers
            {
                get { return DoQuery("SELECT CardCode AS Code, CardName AS Name FROM OCRD WHERE CardType='C'"); }
            }

            /// <summary>
            /// Gets Suppliers
            /// </summary>
            public static B1XmlRecordset Suppliers
            {
                get { return DoQuery("SELECT CardCode AS Code, CardName AS Name FROM OCRD WHERE CardType='S'"); }
            }

            /// <summary>
            /// Gets Leads
            /// </summary>
            public static B1XmlRecordset Leads
            {
                get { return DoQuery("SELECT CardCode AS Code, CardName AS Name FROM OCRD WHERE CardType='L'"); }
            }

            /// <summary>
            /// Gets items
            /// </summary>
            public static B1XmlRecordset Items
            {
                get { return DoQuery("SELECT ItemCode AS Code, ItemName AS Name FROM OITM"); }
            }

            /// <summary>
            /// Gets item groups
            /// </summary>
            public static B1XmlRecordset ItemGroups
            {
                get { return DoQuery("SELECT ItmsGrpCod AS Code, ItmsGrpNam AS Name FROM OITB"); }
            }

            /// <summary>
            /// Gets Payment terms
            /// </summary>
            public static B1XmlRecordset PaymentTerms
            {
                get { return DoQuery("SELECT GroupNum AS Code, PymntGroup AS Name FROM OCTG"); }
            }

            /// <summary>
            /// Gets Currencies
            /// </summary>
            public static B1XmlRecordset Currencies
            {
                get { return DoQuery("SELECT CurrCode AS Code, CurrName AS Name FROM OCRN"); }
            }

            /// <summary>
            /// Gets Sales employees
            /// </summary>
            public static B1XmlRecordset SalesEmployees
            {
                get { return DoQuery("SELECT SlpCode AS Code, SlpName AS Name FROM OSLP ORDER BY SlpCode"); }
            }

            /// <summary>
            /// Gets Business partner groups
            /// </summary>
            public static B1XmlRecordset BusinessPartnerGroups
            {
                get { return DoQuery("SELECT GroupCode AS Code, GroupName AS Name FROM OCRG"); }
            }

            /// <summary>
            /// Gets Customer groups
            /// </summary>
            public static B1XmlRecordset CustomerGroups
            {
                get { return DoQuery("SELECT GroupCode AS Code, GroupName AS Name FROM OCRG WHERE GroupType='C'"); }
            }

            /// <summary>
            /// Gets Supplier groups
            /// </summary>
            public static B1XmlRecordset SupplierGroups
            {
                get { return DoQuery("SELECT GroupCode AS Code, GroupName AS Name FROM OCRG WHERE GroupType='S'"); }
            }

            /// <summary>
            /// Gets BP Priorities
            /// </summary>
            public static B1XmlRecordset BpPriorities
            {
                get { return DoQuery("SELECT PrioCode AS Code, PrioDesc AS Name FROM OBPP"); }
            }

            /// <summary>
            /// Get EU tax groups (OVTG)
            /// </summary>
            public static B1XmlRecordset TaxGroupsEu
            {
                get { return DoQuery("SELECT Code, Name FROM OVTG"); }
            }

            /// <summary>
            /// Gets Languages
            /// </summary>
            public static B1XmlRecordset Languages
            {
                get { return DoQuery("SELECT Code, Name FROM OLNG"); }
            }

            /// <summary>
            /// Gets Manufacturers
            /// </summary>
            public static B1XmlRecordset Manufacturers
            {
                get { return DoQuery("SELECT FirmCode AS Code, FirmName AS Name FROM OMRC"); }
            }

            /// <summary>
            /// Gets Sales tax groups (OVTG)
            /// </summary>
            public static B1XmlRecordset TaxGroupsSales
            {
                get { return DoQuery("SELECT Code, Name FROM OVTG WHERE Category='O'"); }
            }

            /// <summary>
            /// Gets Sales tax groups (OSTC)
            /// </summary>
            public static B1XmlRecordset TaxGroupsSalesUs
            {
                get { return DoQuery("SELECT Code, Name FROM OSTC WHERE ValidForAR='Y'"); }
            }

            /// <summary>
            /// Gets Purchase tax groups (OVTG)
            /// </summary>
            public static B1XmlRecordset TaxGroupsPurchase
            {
                get { return DoQuery("SELECT Code, Name FROM OVTG WHERE Category='I'"); }
            }

            /// <summary>
            /// Gets Journal entry series
            /// </summary>
            public static B1XmlRecordset JournalEntrySeries
            {
                get { return DoQuery("SELECT Series AS Code, SeriesName AS Name FROM NNM1 WHERE ObjectCode='30' ORDER BY Series"); }
            }

            /// <summary>
            /// Gets projects
            /// </summary>
            public static B1XmlRecordset Projects
            {
                get { return DoQuery("SELECT PrjCode AS Code, PrjName AS Name FROM OPRJ"); }
            }

            /// <summary>
            /// Gets distribution rules
            /// </summary>
            public static B1XmlRecordset DistributionRules
            {
                get { return DoQuery("SELECT OcrCode AS Code, OcrName AS Name FROM OOCR"); }
            }

            /// <summary>
            /// Gets shipping types
            /// </summary>
            public static B1XmlRecordset ShippingTypes
            {
                get { return DoQuery("SELECT TrnspCode AS Code, TrnspName AS Name FROM OSHP"); }
            }

            /// <summary>
            /// Gets factoring indicators
            /// </summary>
            public static B1XmlRecordset FactoringIndicators
            {
                get { return DoQuery("SELECT Code, Name FROM OIDC"); }
            }

            /// <summary>
            /// Gets payment methods
            /// </summary>
            public static B1XmlRecordset PaymentMethods
            {
                get { return DoQuery("SELECT PayMethCod, Descript FROM OPYM"); }
            }

            /// <summary>
            /// Gets incomming payment methods
            /// </summary>
            public static B1XmlRecordset PaymentMethodsIn
            {
                get { return DoQuery("SELECT PayMethCod, Descript FROM OPYM WHERE Type='I'"); }
            }

            /// <summary>
            /// Gets outgoing payment methods
            /// </summary>
            public static B1XmlRecordset PaymentMethodsOut
            {
                get { return DoQuery("SELECT PayMethCod, Descript FROM OPYM WHERE Type='O'"); }
            }

            /// <summary>
            /// Gets Activity Types
            /// </summary>
            public static B1XmlRecordset ActivityTypes
            {
                get { return DoQuery("SELECT Code, Name FROM OCLT"); }
            }

            /// <summary>
            /// Gets Activity assigned to
            /// </summary>
            public static B1XmlRecordset ActivityAssignedTo
            {
                get { return DoQuery("SELECT T0.INTERNAL_K, T0.U_NAME FROM OUSR T0 WHERE T0.GROUPS!='99'"); }
            }

            /// <summary>
            /// Gets list of Employee Departments
            /// </summary>
            public static B1XmlRecordset EmployeeDepartments
            {
                get { return DoQuery("SELECT Code, Name FROM OUDP"); }
            }

            /// <summary>
            /// Gets list of Employee Positions
            /// </summary>
            public static B1XmlRecordset EmployeePosition
            {
                get { return DoQuery("SELECT posID AS Code, name AS Name FROM OHPS"); }
            }

            /// <summary>
            /// Gets list of Employee Status
            /// </summary>
            public static B1XmlRecordset EmployeeStatus
            {
                get { return DoQuery("SELECT statusID AS Code, name AS Name FROM OHST"); }
            }

            /// <summary>
            /// OBGD Budget DistributionMethods
            /// </summary>
            public static B1XmlRecordset BudgetDistributionMethods
            {
                get { return DoQuery("SELECT BgdCode AS Code, BgdName AS Name FROM OBGD Order BY BgdCode "); }
            }
            /// <summary>
            /// Gets User List
            /// </summary>
            public static B1XmlRecordset Users
            {
                get { return DoQuery("SELECT USER_CODE AS Code, U_NAME AS Name FROM OUSR Order BY U_NAME"); }
            }

            public static B1XmlRecordset Warehouses
            {
                get { return DoQuery("SELECT WhsCode AS Code, WhsName AS Name FROM OWHS"); }
            }

            public static B1XmlRecordset Freight
            {
                get { return DoQuery("SELECT ExpnsCode AS Code, ExpnsName AS Name FROM OEXD"); }
            }
        }

        /// <summary>
        /// Maps user-table records onto T through its Table/Column attributes. T must implement
        /// IB1Object. Properties marked as sub-tables are filled from a second query per sub-table.
        /// </summary>
        public static class ObjectGenerator<T> where T : new()
        {
            public static T GetUserTableRecord(string code)
            {
                // Single quotes are doubled inside the N'' literal, so a code like O'Brien stays
                // one string. No match gives default(T).
                return GetUserTableRecords(string.Format(" WHERE [Code] = N'{0}' ", code.Replace("'", "''"))).FirstOrDefault();
            }

            public static List<T> GetRecords()
            { 
                return GetUserTableRecords(null);
            }

            /// <summary>
            /// The condition is appended raw after the FROM clause, so it must start with WHERE and
            /// be valid SQL on its own.
            /// </summary>
            public static List<T> GetRecords(string whereCondition)
            {
                return GetUserTableRecords(whereCondition);
            }

            /// <summary>
            /// Results are keyed by the header field that the first sub-table matches on. Without
            /// sub-tables each key is a random GUID, so every row is kept.
            /// </summary>
            private static List<T> GetUserTableRecords(string whereCondition)
            {
                //Result list keyed by it's Code property
                Dictionary<string, T> results = new Dictionary<string, T>();

                // An instance is created only to check the interface. Properties are filled on new
                // instances in the loop.
                T headerObject = new T();
                if (!typeof(IB1Object).IsAssignableFrom(headerObject.GetType()))
                {
                    throw new Exception("T does not have the correct interface implementation");
                }

                //Gets the Table attribute on the class
                var classAttributeInformation = ObjectGeneratorHelper.GetInformationFromClassAttribute(headerObject.GetType(), B1ClassIdentifierType.Table);

                //Header information
                var headerPropertyMap = ObjectGeneratorHelper.GetB1PropertyIdentiferMap(headerObject.GetType(), B1PropertyIdentifierType.Column, false);

                //Gets information from properties that are yielding the Line attribute
                var subTablePropertyMap = ObjectGeneratorHelper.GetB1PropertySubTableMap(headerObject.GetType());

                // When T has no mapped columns, no header query runs and the result is empty,
                // because there are no keys for lines to attach to.
                if (headerPropertyMap.Count > 0)
                {
                    //Start building SQL
                    StringBuilder sql = new StringBuilder();

                    //Header fields
                    sql.AppendFormat("SELECT ");
                    foreach (var p in headerPropertyMap)
                    {
                        sql.AppendFormat("[{0}].", classAttributeInformation.Uid);
                        sql.AppendFormat("[{0}], ", p.PropertyIdentifier.Uid);
                    }
                    // Removes the comma of the trailing ", " and keeps the space, which separates
                    // the column list from FROM.
                    sql.Remove(sql.Length - 2, 1);

                    //from
                    sql.AppendFormat(" FROM [{0}] ", classAttributeInformation.Uid);
                    if (!string.IsNullOrEmpty(whereCondition))
                    {
                        sql.Append(whereCondition);
                    }

                    B1XmlRecordset rs = new B1XmlRecordset(sql);

                    //IEnumerate through results
                    while (!rs.EoF)
                    {
                        //Create a new instance of T in every loop
                        var headerObjectToInstantiateAs = new T();

                        // Only the first sub-table's header-side field is used as the key, even
                        // when there are several sub-tables.
                        var resultKey = GetValues(rs, headerObjectToInstantiateAs, headerPropertyMap, subTablePropertyMap.Count > 0 ? subTablePropertyMap.FirstOrDefault().HeaderPropertyUidToMatch : null);

                        // Creates empty line collections on each header before any lines are added
                        // to them.
                        InstantiateSubLinesProperties(headerObjectToInstantiateAs, subTablePropertyMap);

                        // The cursor moves before the Add, so a duplicate key throws
                        // ArgumentException from Add after the row has been read. Duplicate key
                        // values in the header rows therefore fail the whole call.
                        rs.MoveNext();

                        //Add to header object dictionary - this saves performance as there's no need for loop/select test
                        results.Add(resultKey, headerObjectToInstantiateAs);
                    }

                    GC.Collect(); //Quickfix for bug in DI in conjuction with heavy data retrieval
                }

                if (subTablePropertyMap.Count > 0 && results.Count > 0)
                {
                    // Runs after all headers are loaded, so one IN query per sub-table covers
                    // every header.
                    CollectSubTableData(subTablePropertyMap, results);
                }

                return results.Values.ToList();
            }

            private static void CollectSubTableData(IEnumerable<ObjectGeneratorHelper.SubTablePropertyMap> subTablePropertyMap, Dictionary<string, T> results)
            {
                foreach (var prop in subTablePropertyMap)
                {
                    // The line property type must be generic with its line class as the first type
                    // argument and must have an Add method.
                    var lineClass = prop.PropertyInfo.PropertyType.GetGenericArguments()[0];

                    var lineClassPropertyMap = ObjectGeneratorHelper.GetB1PropertyIdentiferMap(lineClass, B1PropertyIdentifierType.Column, false);

                    if (lineClassPropertyMap.Count > 0)
                    {
                        //Start building SQL
                        StringBuilder sql = new StringBuilder();

                        //Header fields
                        sql.AppendFormat("SELECT ");
                        foreach (var p in lineClassPropertyMap)
                        {
                            sql.AppendFormat("[{0}].", prop.Uid);
                            sql.AppendFormat("[{0}], ", p.PropertyIdentifier.Uid);
                        }
                        sql.Remove(sql.Length - 2, 1);

                        //from
                        sql.AppendFormat(" FROM [{0}] ", prop.Uid);

                        // Every header key is quoted as an N'' literal with quotes doubled. With
                        // GUID keys, the lines will simply not match. Many headers make the IN
                        // list long.
                        string resultDictionaryKeys = string.Join(",", results.Keys.Select(x => string.Format("N'{0}'", x.Replace("'", "''"))).ToArray());

                        // Only called with headers, so the IN list is never empty.
                        sql.AppendFormat(" WHERE [{0}].[{1}] IN ({2})", prop.Uid, prop.LinesPropertyUidToMatch, resultDictionaryKeys);

                        var rs = new B1XmlRecordset(sql);

                        //IEnumerate through results
                        while (!rs.EoF)
                        {
                            //Create a new instance of the line class in every loop
                            var objectToInstantiateAs = Activator.CreateInstance(lineClass);

                            // The key comes from the line's matching column through GetValues.
                            // Only string and int matching columns give a usable key.
                            var lineKey = GetValues(rs, objectToInstantiateAs, lineClassPropertyMap, prop.LinesPropertyUidToMatch);

                            //Find the results with the correct key
                            var matchingResults = results.Where(result => result.Key.ToUpperInvariant() == lineKey.ToUpperInvariant());
                            foreach (var matchingResult in matchingResults)
                            {
                                //Get actual instance object of property
                                var instance = prop.PropertyInfo.GetValue(matchingResult.Value, null);

                                //Do as string because we don't know what instance we need to call
                                prop.PropertyInfo.PropertyType.GetMethod("Add").Invoke(instance, new[] { objectToInstantiateAs });
                            }

                            rs.MoveNext();
                        }

                        GC.Collect(); //Quickfix for bug in DI in conjuction with heavy data retrieval
                    }
                }
            }

            private static void InstantiateSubLinesProperties(T objectToApplyDataTo, ICollection<ObjectGeneratorHelper.SubTablePropertyMap> subTablePropertyMap)
            {
                if (subTablePropertyMap.Count == 0) return;

                //Instantiate line property
                foreach (var prop in subTablePropertyMap)
                {
                    // Each sub-table property gets a new instance of its declared type. That type
                    // needs a public parameterless constructor.
                    prop.PropertyInfo.SetValue(objectToApplyDataTo, Activator.CreateInstance(prop.PropertyInfo.PropertyType), null);
                }
            }

            /// <summary>
            /// Copies every mapped column of the current row into the object and returns the value
            /// of the key column as a string. When no column matches headerPropertyUid, it returns
            /// a new GUID so the keys stay unique.
            /// </summary>
            private static string GetValues(B1XmlRecordset rs, object @object, IEnumerable<ObjectGeneratorHelper.PropertyMap> propertyMap, string headerPropertyUid)
            {
                //Note that if HeaderPropertyUid does not yield a proper value a non-found record with be duplicated if the Line identifier()'s LinesPropertyUidToMatch does not match a good value. Take extra care to provide a good headerPropertyUid
                string result = Guid.NewGuid().ToString();

                //Instantiate header property
                foreach (var p in propertyMap)
                {
                    switch (p.ValueType)
                    {
                        case B1ValueType.AlphaPrimaryKey:
                        case B1ValueType.AlphaFreeText:
                            var valueGetFromB1String = rs.GetValueAsString(p.PropertyIdentifier.Uid);
                            p.PropertyInfo.SetValue(@object, valueGetFromB1String, null);

                            // The key column is compared with the mapped Uid ignoring case, so
                            // they need not match in case.
                            if (headerPropertyUid != null && headerPropertyUid.ToUpperInvariant() == p.PropertyIdentifier.Uid.ToUpperInvariant())
                            {
                                result = valueGetFromB1String;
                            }
                            break;
                        case B1ValueType.IntNumberPrimaryKey:
                        case B1ValueType.IntNumberFreeText:
                            // Uses the row-level rule through the recordset getter, so an empty
                            // integer column gives 0.
                            var valuetGetFromB1Int = rs.GetValueAsInteger(p.PropertyIdentifier.Uid);
                            p.PropertyInfo.SetValue(@object, valuetGetFromB1Int, null);
                            if (headerPropertyUid != null && headerPropertyUid.ToUpperInvariant() == p.PropertyIdentifier.Uid.ToUpperInvariant())
                            {
                                result = valuetGetFromB1Int.ToString();
                            }
                            break;
                        case B1ValueType.NumberFreeText:
                            var valueGetFromB1Double = rs.GetValueAsDouble(p.PropertyIdentifier.Uid);
                            p.PropertyInfo.SetValue(@object, valueGetFromB1Double, null);
                            if (headerPropertyUid != null && headerPropertyUid.ToUpperInvariant() == p.PropertyIdentifier.Uid.ToUpperInvariant())
                            {
                                // Only string and int columns can serve as key columns. Any other
                                // type as the match key throws on the first row.
                                throw new Exception("HeaderProperty was of an unsupported property type (Only string, int and enum are supported)");
                            }
                            break;
                        case B1ValueType.Decimal:
                            var valueGetFromB1Decimal = rs.GetValueAsDecimal(p.PropertyIdentifier.Uid);
                            p.PropertyInfo.SetValue(@object, valueGetFromB1Decimal, null);
                            if (headerPropertyUid != null && headerPropertyUid.ToUpperInvariant() == p.PropertyIdentifier.Uid.ToUpperInvariant())
                            {
                                throw new Exception("HeaderProperty was of an unsupported property type (Only string, int and enum are supported)");
                            }
                            break;
                        case B1ValueType.DateTimeFreeText:
                            // The Ex getter is used, so an empty date becomes DateTime.MinValue,
                            // not 30 Dec 1899.
                            var valueGetFromB1DateTime = rs.GetValueAsDateTimeEx(p.PropertyIdentifier.Uid);
                            p.PropertyInfo.SetValue(@object, valueGetFromB1DateTime, null);
                            if (headerPropertyUid != null && headerPropertyUid.ToUpperInvariant() == p.PropertyIdentifier.Uid.ToUpperInvariant())
                            {
                                throw new Exception("HeaderProperty was of an unsupported property type (Only string, int and enum are supported)");
                            }
                            break;
                        case B1ValueType.TimeFreeText:
                            var valueGetFromB1Time = rs.GetValueAsB1Time(p.PropertyIdentifier.Uid);
                            p.PropertyInfo.SetValue(@object, valueGetFromB1Time, null);
                            if (headerPropertyUid != null && headerPropertyUid.ToUpperInvariant() == p.PropertyIdentifier.Uid.ToUpperInvariant())
                            {
                                throw new Exception("HeaderProperty was of an unsupported property type (Only string, int and enum are supported)");
                            }
                            break;
                        case B1ValueType.YesNo:
                            var valueGetFromB1Boolean = rs.GetValueAsBoolean(p.PropertyIdentifier.Uid);
                            p.PropertyInfo.SetValue(@object, valueGetFromB1Boolean, null);
                            if (headerPropertyUid != null && headerPropertyUid.ToUpperInvariant() == p.PropertyIdentifier.Uid.ToUpperInvariant())
                            {
                                throw new Exception("HeaderProperty was of an unsupported property type (Only string, int and enum are supported)");
                            }
                            break;
                        default:
                            // A B1ValueType that has no case here throws, so adding a new value
                            // type needs a new case.
                            throw new ArgumentOutOfRangeException();
                    }
                }

                return result;
            }
        }

        public class B1XmlRecordsetField
        {
            public string Name { get; private set; }
            public Object Value { get; set; }

            /// <summary>
            /// Only this assembly can create fields. The indexers hand them out as detached copies
            /// of one row value.
            /// </summary>
            internal B1XmlRecordsetField(string name, Object value)
            {
                Name = name;
                Value = value;
            }
        }

        /// <summary>
        /// Holds one row's values keyed by upper-case alias. The dictionary is kept as given, not
        /// copied.
        /// </summary>
        public class B1XmlRecordsetRow
        {
            private readonly Dictionary<string, string> _values;

            internal B1XmlRecordsetRow(Dictionary<string, string> values)
            {
                _values = values;
            }

            public string GetValueAsString(string fieldName)
            {
                try
                {
                    // Upper-casing matches the keys stored when parsing. A missing name becomes a
                    // plain Exception that includes the field name.
                    return _values[fieldName.ToUpperInvariant()];
                }
                catch (Exception ex)
                {
                    throw new Exception("Error getting fieldname " + fieldName + " (" + ex.Message + ")");
                }
            }

            public bool GetValueAsBoolean(string fieldName)
            {
                return GetValueAsString(fieldName) == "Y";
            }

            public DateTime GetValueAsDateTime(string fieldName)
            {
                string str = GetValueAsString(fieldName);
                if (string.IsNullOrEmpty(str))
                {
                    return new DateTime(1899, 12, 30);
                }

                return DateTime.ParseExact(str, "yyyyMMdd", CultureInfo.InvariantCulture);
            }

            public DateTime GetValueAsDateTimeEx(string fieldName)
            {
                string str = GetValueAsString(fieldName);
                if (string.IsNullOrEmpty(str))
                {
                    return DateTime.MinValue;
                }

                return DateTime.ParseExact(str, "yyyyMMdd", CultureInfo.InvariantCulture);
            }

            public int GetValueAsInteger(string fieldName)
            {
                string val = GetValueAsString(fieldName);

                if (!string.IsNullOrEmpty(val))
                {
                    // Here an empty value gives 0, as in the recordset-level getter. Parsing uses
                    // the current culture.
                    return Convert.ToInt32(val);
                }

                return 0;
            }

            public double GetValueAsDouble(string fieldName)
            {
                string val = GetValueAsString(fieldName);

                if (!string.IsNullOrEmpty(val))
                {
                    return Convert.ToDouble(val, CultureInfo.InvariantCulture);
                }

                return 0;
            }

            public decimal GetValueAsDecimal(string fieldName)
            {
                string val = GetValueAsString(fieldName);
                return string.IsNullOrEmpty(val) ? 0 : decimal.Parse(val, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
            }

            public B1Time GetValueAsB1Time(string fieldName)
            {
                return new B1Time(GetValueAsString(fieldName).PadLeft(4, '0'));
            }

            internal int GetFieldCount()
            {
                return _values.Count;
            }

            public List<string> GetFieldUids()
            {
                return _values.Keys.ToList();
            }
        }
    }
}
