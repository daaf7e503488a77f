/*
 * Runs SQL through a COM Recordset from SAPbobsCOM and reads the results as typed .NET values,
 * walking rows with a local counter that mirrors the COM cursor. The main constructor gets a
 * recordset from Connection.SboCompany, optionally rewrites T-SQL through a query-cache controller
 * when the add-on is on HANA, and runs the query. Each instance caches the record count, the field
 * collection and fields looked up by name or index; ResetCache clears them. Static helpers build
 * on DoQuery to return a single scalar or the first column as an array, mapping empty values to 0,
 * empty string or DateTime.MinValue. Nested types expose fixed lookup queries and map rows into
 * attribute-described objects, loading header rows before their line rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using SAPbobsCOM;
using SBO.DataAccess.DI;
using SBO.Businesslogic;

namespace SBO.DI
{
    /// <summary>
    /// Row position is tracked in _counter alongside the COM cursor, and EoF and BoF are derived
    /// from that counter and the cached record count rather than from the COM object, so every move
    /// must go through the Move methods of this class for the two to stay in step.
    /// </summary>
    public class B1Recordset
    {
        #region Local variables
        /// <summary>
        /// Assigned only in a constructor and never replaced, so every cached value below always
        /// describes this one recordset.
        /// </summary>
        private readonly Recordset _innerRecordset;
        /// <summary>
        /// Fetched from the COM object on first use through CachedFieldCollection and reused by
        /// every later field lookup.
        /// </summary>
        private Fields _cachedfieldCollection = null;
        /// <summary>
        /// Read from the COM object once and then kept, so later moves never trigger another COM
        /// call for the count.
        /// </summary>
        private int? _cachedRecordCount = null;
        /// <summary>
        /// Filled from CachedFieldCollection.Count on first use of FieldsCount.
        /// </summary>
        private int? _cachedFieldsCount = null;
        /// <summary>
        /// Zero-based index of the current row. With 3 rows, three MoveNext calls bring it from 0
        /// to 3, which equals RecordCount, so EoF becomes true.
        /// </summary>
        private int _counter = 0;
        /// <summary>
        /// Keyed by the upper-cased field name, so "CardCode" and "cardcode" share one entry. The
        /// same Field object is reused across rows, and callers read its Value again after each
        /// move.
        /// </summary>
        private Dictionary<string, Field> _cachedFieldsByFieldName;
        /// <summary>
        /// Keyed by zero-based column index and filled on first lookup of each index.
        /// </summary>
        private Dictionary<int, Field> _cachedFieldsByIndex;
        #endregion

        #region Internal Constants
        /// <summary>
        /// When false, the constructor skips the HANA conversion and sends the SQL text exactly as
        /// given.
        /// </summary>
        internal static bool SaveInQueryCache = true; 
        #endregion

        #region Initialization
        /// <summary>
        /// Wraps a recordset that already exists without running a query; the counter starts at 0
        /// whatever row the COM cursor is on.
        /// </summary>
        [Obsolete("Please contact QTV if you see this message. Candidate to be internal")]
        public B1Recordset(Recordset recordset)
        {
            ResetCache();
            _innerRecordset = recordset;
        }

        /// <summary>
        /// Gets a COM recordset, converts the SQL for HANA when the conditions below hold, then
        /// runs it. Getting the recordset is tried up to three times with 10 ms pauses, and
        /// ResetCache runs before every attempt so each starts from empty caches and a zero
        /// counter.
        /// </summary>
        public B1Recordset(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            // Construction, the retries and the query all run while holding the lock on the new
            // instance.
            lock (this)
            {
                try
                {
                    try
                    {
                        // First attempt; any exception type leads to the retry below.
                        ResetCache();
                        _innerRecordset = (Recordset)Connection.SboCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            // A short pause before the second attempt; if it fails too, the third
                            // attempt below is the last.
                            System.Threading.Thread.Sleep(10);
                            ResetCache();
                            _innerRecordset = (Recordset)Connection.SboCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
                        }
                        catch (Exception)
                        {
                            // Only a failure of this third attempt leaves the nested handlers. A
                            // COMException is turned into the message below; any other exception
                            // type propagates unchanged.
                            System.Threading.Thread.Sleep(10);
                            ResetCache();
                            _innerRecordset = (Recordset)Connection.SboCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
                        }
                    }
                }
                catch (COMException ex)
                {
                    // The new exception carries the SQL text and the COM error message only.
                    throw new Exception(string.Format("Could not prepare recordset for SQL: {0} ({1})", sql, ex.Message));
                }

                //
                // Convert T-SQL statements to HANA statements
                // 

                try
                {
                    // Conversion happens only on HANA, with QueryParsingOptions.Default and
                    // SaveInQueryCache set. Callers passing NoParsing, such as the object
                    // generator helpers, get their SQL run as written.
                    if (SBO.AddonLogic.Addon.IsHanaConnection &&
                        options == QueryParsingOptions.Default
                        && B1Recordset.SaveInQueryCache)
                    {
                        
                        // The static QueryCacheOptionsHana chooses which controller turns the
                        // T-SQL into HANA SQL; File and None have their own controllers and any
                        // other value goes to the database controller.
                        switch (QueryCacheOptionsHana)
                        {
                            case B1RecordsetHanaQueryCacheOptions.File:
                                sql = SBO.AddonLogic.Control.QueryCacheFileController.GetHanaFromTsql(sql);
                                break;
                            case B1RecordsetHanaQueryCacheOptions.None:
                                sql = SBO.AddonLogic.Control.QueryCacheNoneController.GetHanaFromTsql(sql);
                                break;
                            default:
                                sql = SBO.AddonLogic.Control.QueryCacheDatabaseController.GetHanaFromTsql(sql);
                                break;
                        }
                    }

                    // Runs the converted or original SQL; a COMException here is reported with the
                    // SQL text that was actually sent.
                    _innerRecordset.DoQuery(sql);
                }
                catch (COMException ex)
                {
                    throw new Exception(string.Format("Could not execute SQL: {0} ({1})", sql, ex.Message));
                }
            }
        }
        /// <summary>
        /// Delegates to the string constructor with the builder's current text.
        /// </summary>
        public B1Recordset(StringBuilder sql, QueryParsingOptions options = QueryParsingOptions.Default) : this(sql.ToString(), options) { }

        /// <summary>
        /// Read-Only access to B1 Recordset
        /// </summary>
        public Recordset InnerRecordset
        {
            // Moving this recordset directly does not update _counter, so EoF and BoF of this
            // wrapper would no longer match its position.
            get { return _innerRecordset; }
        }

        /// <summary>
        /// For an empty result RecordCount is 0 and the counter starts at 0, so EoF is true at once
        /// and a while (!EoF) loop runs zero times. The test is equality, so loops stop at the
        /// first row where it turns true.
        /// </summary>
        public bool EoF
        {
            get { return RecordCount == _counter; }
        }

        /// <summary>
        /// True on the first row and also for an empty result, since both leave the counter at 0.
        /// </summary>
        public bool BoF
        {
            get { return _counter == 0; }
        }

        /// <summary>
        /// Reads the COM recordset's Command under the instance lock.
        /// </summary>
        public Command Command
        {
            get
            {
                lock (this)
                {
                    return _innerRecordset.Command;
                }
            }
        }

        #endregion

        #region Navigate inner recordset
        /// <summary>
        /// Served from the cache, so repeated EoF checks in loops do not call into COM.
        /// </summary>
        public int RecordCount
        {
            get
            {
                return CachedRecordCount;
            }
        }

        /// <summary>
        /// The counter goes up before the cursor moves and is not clamped, so callers stop once EoF
        /// is true.
        /// </summary>
        public void MoveNext()
        {
            lock (this)
            {
                _counter++;
                _innerRecordset.MoveNext();
            }
        }

        /// <summary>
        /// Decrements without a lower bound; the counter and cursor move back together.
        /// </summary>
        public void MovePrevious()
        {
            lock (this)
            {
                _counter--;
                _innerRecordset.MovePrevious();
            }
        }

        /// <summary>
        /// Puts both the counter and the COM cursor back on the first row, which makes BoF true
        /// again.
        /// </summary>
        public void MoveFirst()
        {
            lock (this)
            {
                _counter = 0;
                _innerRecordset.MoveFirst();
            }
        }

        /// <summary>
        /// After this call EoF is false for a non-empty result: with 5 rows the counter becomes 4,
        /// and one MoveNext then reaches 5, which makes EoF true.
        /// </summary>
        public void MoveLast()
        {
            lock (this)
            {
                // The counter stands on the last row, as the COM cursor does (0 when there are no rows).
                _counter = Math.Max(RecordCount - 1, 0);
                _innerRecordset.MoveLast();
            }
        }

        #endregion

        #region Recordet
        /// <summary>
        /// Returns the COM recordset's own XML rendering under the instance lock.
        /// </summary>
        public string GetAsXml()
        {
            lock (this)
            {
                return _innerRecordset.GetAsXML();
            }
        }


        /// <summary>
        /// Passes the file name straight to the COM recordset's SaveToFile.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            lock (this)
            {
                _innerRecordset.SaveToFile(fileName);
            }
        }

        /// <summary>
        /// The file name is passed by reference because the COM method takes it that way.
        /// </summary>
        public void SaveXml(ref string fileName)
        {
            lock (this)
            {
                _innerRecordset.SaveXML(ref fileName);
            }
        }
        #endregion

        #region Public Static

        /// <summary>
        /// Delegates to the string overload with the builder's current text.
        /// </summary>
        public static B1Recordset DoQuery(StringBuilder sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            return DoQuery(sql.ToString(), options);
        }
        /// <summary>
        /// Creates and runs a new B1Recordset; a COMException reaching this point is rethrown with
        /// the same message layout as the constructor uses.
        /// </summary>
        public static B1Recordset DoQuery(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {

            lock (new object())
            {
                try
                {
                    return new B1Recordset(sql, options);
                }
                catch (COMException ex)
                {
                    throw new Exception(string.Format("Could not execute SQL: {0} ({1})", sql, ex.Message));
                }
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Counted once from the field collection and then served from the cache.
        /// </summary>
        public int FieldsCount
        {
            get
            {
                return CachedFieldsCount;
            }
        }

        /// <summary>
        /// A new enumerable is built on every access, each wrapping this same instance rather than
        /// a copy of it.
        /// </summary>
        public B1RecordsetEnumearble Rows
        {
            get
            {
                return new B1RecordsetEnumearble(this);
            }
        }

        /// <summary>
        /// Gets/sets the QueryCacheType HANA
        /// </summary>
        public static B1RecordsetHanaQueryCacheOptions QueryCacheOptionsHana { get; set; }

        #endregion

        #region Indexers on fields
        /// <summary>
        /// Lookup by name is case-insensitive on this side, because the cache key is upper-cased
        /// before the COM lookup.
        /// </summary>
        public Field this[string fieldName]
        {
            get
            {
                return GetCachedFieldByFieldName(fieldName);
            }
        }

        /// <summary>
        /// Zero-based column index; each index is fetched from COM once and then cached.
        /// </summary>
        public Field this[int index]
        {
            get
            {
                return GetCachedFieldByIndex(index);
            }
        }
        #endregion

        #region Get value from recordset sql

        /// <summary>
        /// Turns a code value into a display name. Business partner types map to fixed Danish or
        /// English words, with an unknown type giving an empty string. The other listed types run a
        /// one-value query that yields an empty string when no row matches, and any type not listed
        /// returns null.
        /// </summary>
        [Obsolete("20110905: Candidate for deletion - Contact QTV if you see this message")]
        public static object GetNameFromValue(object value, ObjectValueTypes objectType, SAPbouiCOM.BoLanguages language)
        {
            lock (new object())
            {
                switch (objectType)
                {
                    case ObjectValueTypes.BusinesspartnerType:
                        // The value is turned into text before matching, so a null value throws a
                        // NullReferenceException here.
                        switch (value.ToString())
                        {
                            case "cCustomer":
                                return language == SAPbouiCOM.BoLanguages.ln_Danish ? "Kunde" : "Customer";
                            case "cSupplier":
                                return language == SAPbouiCOM.BoLanguages.ln_Danish ? "Leverandør" : "Supplier";
                            case "cLid":
                                return language == SAPbouiCOM.BoLanguages.ln_Danish ? "Kundeemne" : "Lead";
                            default:
                                return string.Empty;
                        }
                    case ObjectValueTypes.BusinesspartnerGroup:
                        // Quotes inside the value are doubled by ToSqlString before it is placed
                        // in the quoted literal.
                        return GetStringValueFromSQL("SELECT GroupName FROM OCRG WHERE GroupCode='" + ToSqlString(value) + "'");
                    case ObjectValueTypes.SalesEmployee:
                        // ToSqlNumber gives "NULL" for text that is not an integer; "SlpCode=NULL"
                        // matches no row, so the result is an empty string.
                        return GetStringValueFromSQL("SELECT SlpName FROM OSLP WHERE SlpCode=" + ToSqlNumber(value));
                    case ObjectValueTypes.ShippingType:
                        return GetStringValueFromSQL("SELECT TrnspName FROM OSHP WHERE TrnspCode=" + ToSqlNumber(value));
                    case ObjectValueTypes.Indicator:
                        return GetStringValueFromSQL("SELECT Name FROM OIDC WHERE Code='" + ToSqlString(value) + "'");
                    case ObjectValueTypes.Project:
                        return GetStringValueFromSQL("SELECT PrjName FROM OPRJ WHERE PrjCode='" + ToSqlString(value) + "'");
                }

                return null;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: O'Neil
        /// becomes O''Neil. A null value becomes an empty string through Convert.ToString.
        /// </summary>
        private static string ToSqlString(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Gives invariant integer text or the word NULL. " -7 " becomes "-7" because
        /// NumberStyles.Integer allows surrounding spaces and a sign; "4.2", "abc" and values
        /// beyond the long range give "NULL".
        /// </summary>
        private static string ToSqlNumber(object value)
        {
            long number;
            return long.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out number)
                ? number.ToString(CultureInfo.InvariantCulture)
                : "NULL";
        }

        /// <summary>
        /// Returns the first column of every row in order, as an array sized to RecordCount, or an
        /// empty array when there are no rows. The typed array helpers below build on it.
        /// </summary>
        private static IEnumerable<object> GetArrayAsObjects(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            lock (new object())
            {
                B1Recordset rs = null;
                try
                {
                    rs = DoQuery(sql, options);

                    if (rs.RecordCount != 0)
                    {
                        // The array length comes from the cached record count, and the loop below
                        // fills exactly that many slots.
                        object[] retVal = new object[rs.RecordCount];

                        int i = 0;
                        // Fetched once before the loop; its Value is read again after each
                        // MoveNext, so each slot gets the current row's value.
                        Field firstField = rs[0];
                        // i and the counter both start at 0 and go up together, so i stays below
                        // the array length until EoF stops the loop.
                        while (!rs.EoF)
                        {
                            retVal[i] = firstField.Value;
                            rs.MoveNext();
                            i++;
                        }

                        return retVal;
                    }
                    // An empty string array is returned for no rows; an array of strings is
                    // accepted as IEnumerable<object>.
                    return new string[0];
                }
                finally
                {
                    // Drops the local reference and forces a collection so the runtime wrapper of
                    // the COM recordset becomes collectable before returning.
                    rs = null;
                    GC.Collect();
                }
            }
        }

        /// <summary>
        /// Gets an array containg values of the first column in the SQL.
        /// </summary>
        /// <param name="sql">SQL to be executed</param>
        /// <returns>a string array containing values</returns>
        public static string[] GetArrayAsStrings(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            // Each first-column value is turned into text with ToString.
            return GetArrayAsObjects(sql, options).Select(x => x.ToString()).ToArray();
        }

        public static int[] GetArrayAsIntegers(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            // Empty text becomes 0, other values go through Convert.ToInt32 with the invariant
            // culture. "12" gives 12, and a value that cannot be converted throws.
            return GetArrayAsObjects(sql, options).Select(x => x.ToString() == string.Empty ? 0 : Convert.ToInt32(x, CultureInfo.InvariantCulture)).ToArray();
        }

        public static double[] GetArrayAsDoubles(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            // Same pattern for doubles: empty text gives 0, "2.5" gives 2.5 under the invariant
            // culture.
            return GetArrayAsObjects(sql, options).Select(x => x.ToString() == string.Empty ? 0 : Convert.ToDouble(x, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Shared by all typed getters. At EoF it returns an empty string without touching COM, so
        /// each getter maps that to its own default; a COMException is rethrown with the field
        /// name.
        /// </summary>
        internal object GetValueAsObject(string fieldName)
        {
            lock (this)
            {
                try
                {
                    return EoF ? string.Empty : GetCachedFieldByFieldName(fieldName).Value;
                }
                catch (COMException ex)
                {
                    throw new Exception(string.Format("Error getting fieldname {0} ({1})", fieldName, ex.Message));
                }
            }
        }

        /// <summary>
        /// At EoF this gives an empty string.
        /// </summary>
        public string GetValueAsString(string fieldName)
        {
            return GetValueAsObject(fieldName).ToString();
        }

        public bool GetValueAsBoolean(string fieldName)
        {
            // Only "Y" or "y" gives true; "N", empty text and the empty value at EoF all give
            // false.
            return GetValueAsObject(fieldName).ToString().ToUpperInvariant() == "Y";
        }

        /// <summary>
        /// Empty text, including at EoF, gives DateTime.MinValue; other values go through
        /// Convert.ToDateTime with the invariant culture.
        /// </summary>
        public DateTime GetValueAsDateTime(string fieldName)
        {
            var retVal = GetValueAsObject(fieldName);
            return string.IsNullOrEmpty(retVal.ToString()) ? DateTime.MinValue : Convert.ToDateTime(retVal, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Like GetValueAsDateTime, but a result equal to 1899-12-30 is also reported as
        /// DateTime.MinValue, so both empty text and that date read as no date.
        /// </summary>
        public DateTime GetValueAsDateTimeEx(string fieldName)
        {
            var retVal = GetValueAsObject(fieldName);
            if (string.IsNullOrEmpty(retVal.ToString()))
            {
                return DateTime.MinValue;
            }
            DateTime retV = Convert.ToDateTime(retVal, CultureInfo.InvariantCulture);
            if (retV == new DateTime(1899, 12, 30))
            {
                retV = DateTime.MinValue;
            }
            return retV;
        }

        /// <summary>
        /// Empty text gives 0; otherwise Convert.ToInt32 with the invariant culture, which throws
        /// for values it cannot convert.
        /// </summary>
        public int GetValueAsInteger(string fieldName)
        {
            var retVal = GetValueAsObject(fieldName);
            return string.IsNullOrEmpty(retVal.ToString()) ? 0 : Convert.ToInt32(retVal, CultureInfo.InvariantCulture);
        }

        public double GetValueAsDouble(string fieldName)
        {
            var retVal = GetValueAsObject(fieldName);

            return string.IsNullOrEmpty(retVal.ToString()) ? 0 : Convert.ToDouble(retVal, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value passes through double first, so it carries double precision; 12.5 in the field
        /// gives 12.5m, and empty text gives 0m.
        /// </summary>
        public decimal GetValueAsDecimal(string fieldName)
        {
            return Convert.ToDecimal(GetValueAsDouble(fieldName), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The text is left-padded to four characters with zeros before it reaches B1Time: "930"
        /// becomes "0930", and the empty value at EoF becomes "0000".
        /// </summary>
        public B1Time GetValueAsB1Time(string fieldName)
        {
            return new B1Time(GetValueAsString(fieldName).PadLeft(4, '0'));
        }

        #endregion

        #region Get value from sql string

        /// <summary>
        /// Returns the first column of the first row, or an empty string when the query yields no
        /// rows; the typed Get...FromSQL helpers build on it.
        /// </summary>
        private static object GetObjectValueFromSql(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            lock (new object())
            {
                B1Recordset rs = null;
                try
                {
                    rs = DoQuery(sql, options);
                    return rs.EoF ? string.Empty : rs[0].Value;
                }
                finally
                {
                    // Drops the reference and forces a collection, as GetArrayAsObjects does.
                    rs = null;
                    GC.Collect();
                }
            }
        }

        /// <summary>
        /// No rows gives an empty string, because GetObjectValueFromSql returns one at EoF.
        /// </summary>
        public static string GetStringValueFromSQL(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            return GetObjectValueFromSql(sql, options).ToString();
        }

        /// <summary>
        /// Non-empty text is zero-padded to four characters ("45" becomes "0045"); empty text or no
        /// rows gives new B1Time(0, 0).
        /// </summary>
        public static B1Time GetB1TimeValueFromSql(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            string retval = GetStringValueFromSQL(sql,options);
            if (!string.IsNullOrEmpty(retval))
            {
                return new B1Time(retval.PadLeft(4, '0'));
            }

            return new B1Time(0, 0);
        }

        /// <summary>
        /// No rows or empty text gives 0; otherwise Convert.ToInt32 with the invariant culture.
        /// </summary>
        public static int GetIntegerValueFromSQL(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            var retVal = GetObjectValueFromSql(sql, options);
            return string.IsNullOrEmpty(retVal.ToString()) ? 0 : Convert.ToInt32(retVal, CultureInfo.InvariantCulture);
        }

        public static double GetDoubleValueFromSQL(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            var retVal = GetObjectValueFromSql(sql, options);
            return string.IsNullOrEmpty(retVal.ToString()) ? 0 : Convert.ToDouble(retVal, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Unlike GetValueAsDateTime, no culture is passed, so a value that arrives as text is
        /// parsed with the current culture.
        /// </summary>
        public static DateTime GetDateTimeValueFromSQL(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            var retVal = GetObjectValueFromSql(sql, options);
            return string.IsNullOrEmpty(retVal.ToString()) ? DateTime.MinValue : Convert.ToDateTime(retVal);
        }

        /// <summary>
        /// Adds the 1899-12-30 to DateTime.MinValue mapping of GetValueAsDateTimeEx; string values
        /// are parsed with the current culture here.
        /// </summary>
        public static DateTime GetDateTimeValueFromSQLEx(string sql, QueryParsingOptions options = QueryParsingOptions.Default)
        {
            var retVal = GetObjectValueFromSql(sql,options);
            if (string.IsNullOrEmpty(retVal.ToString()))
            {
                return DateTime.MinValue;
            }
            DateTime retV=Convert.ToDateTime(retVal);
            if (retV == new DateTime(1899, 12, 30))
            {
                retV = DateTime.MinValue;
            }
            return retV;
        }
        #endregion

        #region Support for HANA, query reading and extracting

        /// <summary>
        /// Each property runs a new query on every access and hands back the raw COM recordset;
        /// some take it from B1BOB list methods, the rest query a single table directly.
        /// </summary>
        public struct Browsers
        {
            public static Recordset Warehouses
            {
                get
                {
                    // Takes the InnerRecordset of the B1BOB result, so the wrapper's counter is
                    // not part of what callers get back.
                    return new B1BOB().GetWareHouseList().InnerRecordset;
                }
            }

            public static Recordset Employees
            {
                get
                {
                    return DoQuery("SELECT empId FROM OHEM").InnerRecordset;
                }
            }

            public static Recordset Itemgroups
            {
                get
                {
                    return DoQuery("SELECT ItmsGrpCod FROM OITB").InnerRecordset;
                }
            }

            public static Recordset PaymentTerms
            {
                get
                {
                    return DoQuery("SELECT GroupNum FROM OCTG").InnerRecordset;
                }
            }

            public static Recordset Items
            {
                get
                {
                    return new B1BOB().GetItemList().InnerRecordset;
                }
            }

            public static Recordset BusinessPartners
            {
                get
                {
                    // The only browser here that selects more than one column: code, name and card
                    // type.
                    return DoQuery("SELECT CardCode, CardName, CardType FROM OCRD").InnerRecordset;
                }
            }

            public static Recordset GetBusinessPartners(BoCardTypes cardType)
            {
                // The card type is passed through to B1BOB.GetBpList unchanged.
                return new SBO.DataAccess.DI.B1BOB().GetBpList(cardType).InnerRecordset;
            }

            public static Recordset GlAccounts
            {
                get
                {
                    return DoQuery("SELECT AcctCode FROM OACT").InnerRecordset;
                }
            }

            public static Recordset Users
            {
                get
                {
                    return new B1BOB().GetUserList().InnerRecordset;
                }
            }

            public static Recordset Pricelists
            {
                get
                {
                    return DoQuery("SELECT ListNum FROM OPLN").InnerRecordset;
                }
            }

            public static Recordset QueryGroups
            {
                get
                {
                    return DoQuery("SELECT CategoryId FROM OQCN").InnerRecordset;
                }
            }
        }

        /// <summary>
        /// Each property runs a new query on every access. Most alias their columns to Code and
        /// Name, so callers can read any list with GetValueAsString("Code") and
        /// GetValueAsString("Name"); the table name is a fixed literal inserted through
        /// string.Format.
        /// </summary>
        public struct Lists
        {
            public static B1Recordset LengthAndWidthUoM
            {
                get
                {
                    // Ordered by UnitCode, so the rows come back in code order.
                    return DoQuery(string.Format("SELECT UnitCode AS Code, UnitName AS Name FROM {0} ORDER BY UnitCode", "OLGT"));
                }
            }

            public static B1Recordset WeightUoM
            {
                get
                {
                    return DoQuery(string.Format("SELECT UnitCode AS Code, UnitName AS Name FROM {0} ORDER BY UnitCode", "OWGT"));
                }
            }

            public static B1Recordset InventoryCycles
            {
                get
                {
                    return DoQuery(string.Format("SELECT Code, Name FROM {0}", "OCYC"));
                }
            }

            public static B1Recordset Pricelists
            {
                get
                {
                    return DoQuery(string.Format("SELECT ListNum AS Code, ListName AS Name FROM {0}", "OPLN"));
                }
            }

            public static B1Recordset Territories
            {
                get
                {
                    return DoQuery(string.Format("SELECT territryID AS Code, descript AS Name FROM {0} ORDER BY territryID", "OTER"));
                }
            }

            public static B1Recordset CustomsGroups
            {
                get
                {
                    return DoQuery(string.Format("SELECT CstGrpCode AS Code, CstGrpName AS Name FROM {0} ORDER BY CstGrpCode", "OARG"));
                }
            }

            public static B1Recordset BpProperties
            {
                get
                {
                    return DoQuery(string.Format("SELECT GroupCode AS Code, GroupName AS Name FROM {0} ORDER BY GroupCode", "OCQG"));
                }
            }

            public static B1Recordset ItemProperties
            {
                get
                {
                    return DoQuery(string.Format("SELECT ItmsTypCod AS Code, ItmsGrpNam AS Name FROM {0} ORDER BY ItmsTypCod", "OITG"));
                }
            }

            public static B1Recordset UserQueryGroups
            {
                get
                {
                    return DoQuery(string.Format("SELECT CategoryId AS Code, CatName AS Name FROM {0}", "OQCN"));
                }
            }

            public static B1Recordset Holidays
            {
                get
                {
                    // Both Code and Name come from HldCode, so the display text equals the code.
                    return DoQuery(string.Format("SELECT HldCode AS Code, HldCode AS Name FROM {0}", "OHLD"));
                }
            }

            public static B1Recordset DunningTerms
            {
                get
                {
                    return DoQuery(string.Format("SELECT TermCode AS Code, TermName AS Name FROM {0}", "ODUT"));
                }
            }

            public static B1Recordset GlAccounts
            {
                get
                {
                    return DoQuery(string.Format("SELECT AcctCode AS Code, AcctName AS Name FROM {0}", "OACT"));
                }
            }

            public static B1Recordset Countries
            {
                get
                {
                    return DoQuery(string.Format("SELECT Code, Name FROM {0}", "OCRY"));
                }
            }

            public static B1Recordset BusinessPartners
            {
                get
                {
                    return DoQuery(string.Format("SELECT CardCode AS Code, CardName AS Name FROM {0}", "OCRD"));
                }
            }

            public static B1Recordset Customers
            {
                get
                {
                    // Customers, Suppliers and Leads differ only in the CardType letter in the
                    // filter.
                    return DoQuery(string.Format("SELECT CardCode AS Code, CardName AS Name FROM {0} WHERE CardType='C'", "OCRD"));
                }
            }

            public static B1Recordset Suppliers
            {
                get
                {
                    return DoQuery(string.Format("SELECT CardCode AS Code, CardName AS Name FROM {0} WHERE CardType='S'", "OCRD"));
                }
            }

            public static B1Recordset Leads
            {
                get
                {
                    return DoQuery(string.Format("SELECT CardCode AS Code, CardName AS Name FROM {0} WHERE CardType='L'", "OCRD"));
                }
            }

            public static B1Recordset Items
            {
                get
                {
                    return DoQuery(string.Format("SELECT ItemCode AS Code, ItemName AS Name FROM {0}", "OITM"));
                }
            }

            public static B1Recordset ItemGroups
            {
                get
                {
                    return DoQuery(string.Format("SELECT ItmsGrpCod AS Code, ItmsGrpNam AS Name FROM {0}", "OITB"));
                }
            }

            public static B1Recordset PaymentTerms
            {
                get
                {
                    return DoQuery(string.Format("SELECT GroupNum AS Code, PymntGroup AS Name FROM {0}", "OCTG"));
                }
            }

            public static B1Recordset Currencies
            {
                get
                {
                    return DoQuery(string.Format("SELECT CurrCode AS Code, CurrName AS Name FROM {0}", "OCRN"));
                }
            }

            public static B1Recordset SalesEmployees
            {
                get
                {
                    return DoQuery(string.Format("SELECT SlpCode AS Code, SlpName AS Name FROM {0} ORDER BY SlpCode", "OSLP"));
                }
            }

            public static B1Recordset BusinessPartnerGroups
            {
                get
                {
                    return DoQuery(string.Format("SELECT GroupCode AS Code, GroupName AS Name FROM {0}", "OCRG"));
                }
            }

            public static B1Recordset CustomerGroups
            {
                get
                {
                    // Customer and supplier groups filter the same table on GroupType 'C' or 'S'.
                    return DoQuery(string.Format("SELECT GroupCode AS Code, GroupName AS Name FROM {0} WHERE GroupType='C'", "OCRG"));
                }
            }

            public static B1Recordset SupplierGroups
            {
                get
                {
                    return DoQuery(string.Format("SELECT GroupCode AS Code, GroupName AS Name FROM {0} WHERE GroupType='S'", "OCRG"));
                }
            }

            public static B1Recordset BpPriorities
            {
                get
                {
                    return DoQuery(string.Format("SELECT PrioCode AS Code, PrioDesc AS Name FROM {0}", "OBPP"));
                }
            }
            public static B1Recordset TaxGroupsEu
            {
                get
                {
                    return DoQuery(string.Format("SELECT Code, Name FROM {0}", "OVTG"));
                }
            }

            public static B1Recordset Languages
            {
                get
                {
                    return DoQuery(string.Format("SELECT Code, Name FROM {0}", "OLNG"));
                }
            }

            public static B1Recordset Manufacturers
            {
                get
                {
                    return DoQuery(string.Format("SELECT FirmCode AS Code, FirmName AS Name FROM {0}", "OMRC"));
                }
            }

            public static B1Recordset TaxGroupsSales
            {
                get
                {
                    // Sales and purchase tax groups filter the same table on Category 'O' or 'I'.
                    return DoQuery(string.Format("SELECT Code, Name FROM {0} WHERE Category='O'", "OVTG"));
                }
            }
            public static B1Recordset TaxGroupsSalesUs
            {
                get
                {
                    return DoQuery(string.Format("SELECT Code, Name FROM {0} WHERE ValidForAR='Y'", "OSTC"));
                }
            }

            public static B1Recordset TaxGroupsPurchase
            {
                get
                {
                    return DoQuery(string.Format("SELECT Code, Name FROM {0} WHERE Category='I'", "OVTG"));
                }
            }

            public static B1Recordset JournalEntrySeries
            {
                get
                {
                    // The SQL is written out in full here rather than built with string.Format,
                    // and the rows are ordered by Series.
                    return DoQuery("SELECT Series AS Code, SeriesName AS Name FROM NNM1 WHERE ObjectCode='30' ORDER BY Series");
                }
            }

            public static B1Recordset Projects
            {
                get
                {
                    return DoQuery(string.Format("SELECT PrjCode AS Code, PrjName AS Name FROM {0}", "OPRJ"));
                }
            }

            public static B1Recordset DistributionRules
            {
                get
                {
                    return DoQuery(string.Format("SELECT OcrCode AS Code, OcrName AS Name FROM {0}", "OOCR"));
                }
            }

            public static B1Recordset ShippingTypes
            {
                get
                {
                    return DoQuery(string.Format("SELECT TrnspCode AS Code, TrnspName AS Name FROM {0}", "OSHP"));
                }
            }

            public static B1Recordset FactoringIndicators
            {
                get
                {
                    return DoQuery(string.Format("SELECT Code, Name FROM {0}", "OIDC"));
                }
            }

            public static B1Recordset PaymentMethods
            {
                get
                {
                    // Columns are not aliased, so these rows are read by PayMethCod and Descript
                    // or by index, not by Code and Name.
                    return DoQuery("SELECT PayMethCod, Descript FROM OPYM");
                }
            }

            public static B1Recordset PaymentMethodsIn
            {
                get
                {
                    // Same query as PaymentMethods, limited to Type 'I'; PaymentMethodsOut uses
                    // 'O'.
                    return DoQuery("SELECT PayMethCod, Descript FROM OPYM WHERE Type='I'");
                }
            }

            public static B1Recordset PaymentMethodsOut
            {
                get
                {
                    return DoQuery("SELECT PayMethCod, Descript FROM OPYM WHERE Type='O'");
                }
            }

            public static B1Recordset ActivityTypes
            {
                get
                {
                    return DoQuery(string.Format("SELECT Code, Name FROM {0}", "OCLT"));
                }
            }

            public static B1Recordset ActivityAssignedTo
            {
                get
                {
                    // Columns keep their names INTERNAL_K and U_NAME, and rows whose GROUPS value
                    // is '99' are left out.
                    return DoQuery(string.Format("SELECT T0.INTERNAL_K, T0.U_NAME FROM {0} T0 WHERE T0.GROUPS!='99'", "OUSR"));
                }
            }

            public static B1Recordset EmployeeDepartments
            {
                get
                {
                    return DoQuery(string.Format("SELECT Code, Name FROM {0}", "OUDP"));
                }
            }

            public static B1Recordset EmployeeTerminationReason
            {
                get
                {
                    return DoQuery(string.Format("SELECT reasonID AS Code, name AS Name FROM {0}", "OHTR"));
                }
            }

            public static B1Recordset EmployeeBranches
            {
                get
                {
                    return DoQuery(string.Format("SELECT Code, Name  FROM {0}", "OUBR"));
                }
            }

            public static B1Recordset EmployeeRoles
            {
                get
                {
                    // Roles and teams are ordered by name rather than by code.
                    return DoQuery(string.Format("SELECT typeID AS Code, name AS Name FROM {0} ORDER BY name", "OHTY"));
                }
            }

            public static B1Recordset EmployeeTeams
            {
                get
                {
                    return DoQuery(string.Format("SELECT teamID AS Code, name AS Name FROM {0} ORDER BY name", "OHTM"));
                }
            }

            public static B1Recordset EmployeePosition
            {
                get
                {
                    return DoQuery(string.Format("SELECT posID AS Code, name AS Name FROM {0}", "OHPS"));
                }
            }

            public static B1Recordset EmployeeStatus
            {
                get
                {
                    return DoQuery(string.Format("SELECT statusID AS Code, name AS Name FROM {0}", "OHST"));
                }
            }

            public static B1Recordset EmployeeEducationType
            {
                get
                {
                    return DoQuery(string.Format("SELECT edType AS Code, name AS Name FROM {0}", "OHED"));
                }
            }

            public static B1Recordset BudgetDistributionMethods
            {
                get
                {
                    return DoQuery(string.Format("SELECT BgdCode AS Code, BgdName AS Name FROM {0} Order BY BgdCode ", "OBGD"));
                }
            }

            public static B1Recordset Users
            {
                get
                {
                    // Ordered by U_NAME, so users appear alphabetically by name while Code holds
                    // USER_CODE.
                    return DoQuery(string.Format("SELECT USER_CODE AS Code, U_NAME AS Name FROM {0} Order BY U_NAME", "OUSR"));
                }
            }

            public static B1Recordset Warehouses
            {
                get
                {
                    return DoQuery(string.Format("SELECT WhsCode AS Code, WhsName AS Name FROM {0}", "OWHS"));
                }
            }

            public static B1Recordset Freight
            {
                get
                {
                    return DoQuery(string.Format("SELECT ExpnsCode AS Code, ExpnsName AS Name FROM {0}", "OEXD"));
                }
            }
        }

        /// <summary>
        /// Returns lists of B1 objects constructed using reflection and the properties marked with attributes
        /// </summary>
        /// <typeparam name="T">Implements IB1Object and has valid attributes</typeparam>
        public static class ObjectGenerator<T> where T : IB1Object, new()
        {
            /// <summary>
            /// Doubles quotes in the code and builds a Code filter using double-quoted identifiers
            /// on HANA or square brackets otherwise, then returns the first mapped record or
            /// default(T) when none matches.
            /// </summary>
            public static T GetUserTableRecord(string code)
            {
                if (SBO.AddonLogic.Addon.IsHanaConnection)
                {
                    return GetUserTableRecords(string.Format(" WHERE \"Code\" = N'{0}' ", code.Replace("'", "''"))).FirstOrDefault();
                }
                return GetUserTableRecords(string.Format(" WHERE [Code] = N'{0}' ", code.Replace("'", "''"))).FirstOrDefault();
            }

            /// <summary>
            /// Loads every record of T with no filter.
            /// </summary>
            public static List<T> GetRecords()
            {
                return GetUserTableRecords();
            }

            /// <summary>
            /// The condition text is handed unchanged to the header SQL builder.
            /// </summary>
            public static List<T> GetRecords(string whereCondition)
            {
                return GetUserTableRecords(whereCondition);
            }

            /// <summary>
            /// With parameters, the built SQL goes through B1RecordsetCommand before it runs.
            /// </summary>
            public static List<T> GetRecords(string whereCondition, List<B1RecordsetCommandParameter> parameters)
            {
                return GetUserTableRecords(whereCondition, parameters);
            }

            /// <summary>
            /// Reads the attribute maps of T, builds and runs the header query, and fills
            /// mappedResult keyed by each header's match value. When T has sub-table maps and at
            /// least one header was found, line rows are loaded and attached. With no field or
            /// sub-object maps no query runs and the list is empty.
            /// </summary>
            private static List<T> GetUserTableRecords(string whereCondition = null, List<B1RecordsetCommandParameter> parameters = null)
            {
                var mappedResult = new Dictionary<string, object>();
                T instance = new T();

                if (instance == null)
                {
                    throw new Exception("T does not have the correct interface implementation");
                }

                // Class-level attribute information of T, passed only to the header SQL builder.
                var classIdentifierInformation =
                    ObjectGeneratorHelper.GetInformationFromClassAttribute(instance.GetType(),
                        B1ClassIdentifierType.B1);

                var fieldPropertyMap = ObjectGeneratorHelper.GetB1PropertyIdentiferMap(instance.GetType(),
                    B1PropertyIdentifierType.Field);

                // Sub-table maps describe list properties filled from line rows; sub-object maps
                // describe nested objects filled from the same header row.
                var subTablePropertyMap = ObjectGeneratorHelper.GetB1PropertySubTableMap(instance.GetType());
                var subObjectPropertyMap = ObjectGeneratorHelper.GetB1PropertySubObjectMap(instance.GetType());

                if (fieldPropertyMap.Count > 0 || subObjectPropertyMap.Count > 0)
                {
                    var sql = ObjectGeneratorHelper.BuildHeaderSql(SBO.AddonLogic.Addon.IsHanaConnection,whereCondition, fieldPropertyMap, classIdentifierInformation, subObjectPropertyMap);

                    if (parameters != null)
                    {
                        var command = new B1RecordsetCommand(sql)
                        {
                            Parameters = parameters
                        };
                        // The command produces the SQL to execute from the built text and the
                        // parameter list.
                        B1RecordSetObjectGeneratorHelper.MapHeaderIntoRecords(typeof(T), command.GetSqlToExecute(),
                            fieldPropertyMap, subTablePropertyMap, mappedResult, subObjectPropertyMap);
                    }
                    else
                    {
                        B1RecordSetObjectGeneratorHelper.MapHeaderIntoRecords(typeof(T), sql, fieldPropertyMap,
                            subTablePropertyMap, mappedResult, subObjectPropertyMap);
                    }
                }


                // Lines are loaded only when there are headers for them to attach to.
                if (subTablePropertyMap.Count > 0 && mappedResult.Count > 0)
                {
                    B1RecordSetObjectGeneratorHelper.CollectSubTableData(subTablePropertyMap, mappedResult);
                }

                // The dictionary holds instances of T created by reflection, so each value is cast
                // back to T.
                return mappedResult.Values.Select(x => (T)x).ToList();
            }

            public static List<T> GetRecordsFromQuery(B1RecordsetCommand command)
            {
                // The command's SQL is turned into a string and run like any caller-written query.
                return GetRecordsFromQuery(command.GetSqlToExecute().ToString());
            }

            /// <summary>
            /// Runs the caller's full SQL instead of a generated header query and maps its rows
            /// using the attributes of T; the class-level attribute is not read, and the SQL is run
            /// with NoParsing, so no HANA conversion takes place.
            /// </summary>
            public static List<T> GetRecordsFromQuery(string sql)
            {
                var mappedResult = new Dictionary<string, object>();
                T instance = new T();

                if (instance == null)
                {
                    throw new Exception("T does not have the correct interface implementation");
                }
                
                var fieldPropertyMap = ObjectGeneratorHelper.GetB1PropertyIdentiferMap(instance.GetType(),
                    B1PropertyIdentifierType.Field);

                var subTablePropertyMap = ObjectGeneratorHelper.GetB1PropertySubTableMap(instance.GetType());
                var subObjectPropertyMap = ObjectGeneratorHelper.GetB1PropertySubObjectMap(instance.GetType());

                if (fieldPropertyMap.Count > 0 || subObjectPropertyMap.Count > 0)
                {
                    B1RecordSetObjectGeneratorHelper.MapHeaderIntoRecords(typeof(T), new StringBuilder(sql),
                        fieldPropertyMap, subTablePropertyMap, mappedResult, subObjectPropertyMap);
                }


                if (subTablePropertyMap.Count > 0 && mappedResult.Count > 0)
                {
                    B1RecordSetObjectGeneratorHelper.CollectSubTableData(subTablePropertyMap, mappedResult);
                }
                
                return mappedResult.Values.Select(x => (T)x).ToList();
            }


        }

        internal static class B1RecordSetObjectGeneratorHelper
        {
            /// <summary>
            /// Creates one object per row, fills its mapped fields and sub-objects from that row,
            /// gives it empty line lists, and adds it to results under the upper-cased match value.
            /// When there are no sub-table maps the key is a fresh GUID, so the rows never collide.
            /// </summary>
            internal static void MapHeaderIntoRecords(Type type, StringBuilder sql,
                List<ObjectGeneratorHelper.PropertyMap> fieldPropertyMap,
                List<ObjectGeneratorHelper.SubTablePropertyMap> subTablePropertyMap,
                Dictionary<string, object> results,
                List<ObjectGeneratorHelper.SubObjectMap> subObjectMaps)
            {
                // NoParsing keeps the SQL exactly as built, with no HANA conversion.
                var recordSet = new B1Recordset(sql, QueryParsingOptions.NoParsing);
                while (!recordSet.EoF)
                {
                    var obj = Activator.CreateInstance(type);

                    // Only the first sub-table map's HeaderPropertyUidToMatch chooses the key;
                    // without sub-table maps null is passed and GetValues returns a GUID.
                    var identifierValue = GetValues(recordSet, obj, fieldPropertyMap, subTablePropertyMap.Count > 0 ? subTablePropertyMap[0].HeaderPropertyUidToMatch : null);

                    foreach (var subObjectMap in subObjectMaps)
                    {
                        // Each sub-object is created with its type's parameterless constructor and
                        // assigned to the parent before it is filled.
                        var subObject = Activator.CreateInstance(subObjectMap.PropertyInfo.PropertyType);
                        subObjectMap.PropertyInfo.SetValue(obj, subObject, null);

                        var subObjectProperties = ObjectGeneratorHelper.GetB1PropertyIdentiferMap(subObject.GetType(),
                            B1PropertyIdentifierType.Field);
                        // The returned key is not used, but a key field of a type other than
                        // string, integer or enum still throws here.
                        GetValues(recordSet, subObject, subObjectProperties, subTablePropertyMap.Count > 0 ? subTablePropertyMap[0].HeaderPropertyUidToMatch : null);
                    }

                    // The line lists must exist before MapLinesIntoRecords calls Add on them.
                    InstantiateSubLinesProperties(obj, subTablePropertyMap);

                    recordSet.MoveNext();
                    // Keys are upper-cased, so two headers whose values differ only in case, such
                    // as "a1" and "A1", make Dictionary.Add throw an ArgumentException.
                    results.Add(identifierValue.ToUpperInvariant(), obj);
                }

                // Avoid memory leak - cf. https://answers.sap.com/questions/6611745/what-is-correct-method-to-release--cursor-resource-in-com-library-in-c-projects.html
                recordSet = null;
                GC.Collect();
            }

            /// <summary>
            /// For each sub-table map, finds the line type, builds a line query from the collected
            /// headers, and maps its rows into those headers' lists. Maps whose line type has no
            /// field or sub-object mappings are skipped.
            /// </summary>
            internal static void CollectSubTableData(IEnumerable<ObjectGeneratorHelper.SubTablePropertyMap> subTablePropertyMap, Dictionary<string, object> results)
            {
                foreach (var subMap in subTablePropertyMap)
                {
                    // The line type is the first generic argument of the list property, so a
                    // List<Line> property yields Line; a non-generic property type throws here.
                    var lineType = subMap.PropertyInfo.PropertyType.GetGenericArguments()[0];
                    var linesPropertyMap = ObjectGeneratorHelper.GetB1PropertyIdentiferMap(lineType,
                        B1PropertyIdentifierType.Field);
                    var linesObjectPropertyMap = ObjectGeneratorHelper.GetB1PropertySubObjectMap(lineType);

                    if (linesPropertyMap.Count == 0 && linesObjectPropertyMap.Count == 0)
                    {
                        continue;
                    }

                    var linesSql = ObjectGeneratorHelper.BuildLineSql<object>(SBO.AddonLogic.Addon.IsHanaConnection,results, linesPropertyMap,
                        subMap, linesObjectPropertyMap);
                    MapLinesIntoRecords(results, linesSql, lineType, linesPropertyMap, subMap, linesObjectPropertyMap);
                }
            }

            /// <summary>
            /// Creates one line object per row, fills it, and appends it to the list of the header
            /// whose key matches LinesPropertyUidToMatch. A line whose parent key is not among the
            /// headers raises an exception, and the rows before it stay appended.
            /// </summary>
            private static void MapLinesIntoRecords(Dictionary<string, object> results, StringBuilder sqlLines,
                Type genericArgumentType, List<ObjectGeneratorHelper.PropertyMap> linesFieldPropertyMap, ObjectGeneratorHelper.SubTablePropertyMap subTableMap, List<ObjectGeneratorHelper.SubObjectMap> subObjectMaps)
            {
                B1Recordset recordSet = new B1Recordset(sqlLines, QueryParsingOptions.NoParsing);
                while (!recordSet.EoF)
                {
                    var linesObject = Activator.CreateInstance(genericArgumentType);

                    // Returns the line's parent key as text, compared with the header keys after
                    // upper-casing.
                    var mappedParentKey = GetValues(recordSet, linesObject, linesFieldPropertyMap,
                        subTableMap.LinesPropertyUidToMatch);

                    foreach (var subObjectMap in subObjectMaps)
                    {
                        var subObject = Activator.CreateInstance(subObjectMap.PropertyInfo.PropertyType);
                        subObjectMap.PropertyInfo.SetValue(linesObject, subObject, null);

                        var subObjectProperties = ObjectGeneratorHelper.GetB1PropertyIdentiferMap(subObject.GetType(),
                            B1PropertyIdentifierType.Field);
                        GetValues(recordSet, subObject, subObjectProperties, subTableMap.LinesPropertyUidToMatch);
                    }

                    // Both sides are upper-cased, so a line key "c001" finds the header stored as
                    // "C001".
                    if (!results.ContainsKey(mappedParentKey.ToUpperInvariant()))
                    {
                        throw new Exception("Could not map lines data as header result did not contain key: " +
                                            mappedParentKey);
                    }

                    var linesInstance = (subTableMap.PropertyInfo.GetValue(
                        results[mappedParentKey.ToUpperInvariant()], null));

                    // Add is found by reflection on the property's declared type and called on the
                    // list created by InstantiateSubLinesProperties.
                    subTableMap.PropertyInfo.PropertyType.GetMethod("Add")
                        .Invoke(linesInstance, new[] { linesObject });

                    recordSet.MoveNext();
                }
                // Avoid memory leak - cf. https://answers.sap.com/questions/6611745/what-is-correct-method-to-release--cursor-resource-in-com-library-in-c-projects.html
                recordSet = null;
                GC.Collect();
            }

            /// <summary>
            /// Gives every sub-table property a new, empty collection from its type's parameterless
            /// constructor, so MapLinesIntoRecords can append to it later.
            /// </summary>
            private static void InstantiateSubLinesProperties(object objectToApplyDataTo,
                ICollection<ObjectGeneratorHelper.SubTablePropertyMap> subTablePropertyMap)
            {
                if (subTablePropertyMap.Count == 0)
                {
                    return;
                }

                foreach (var subMap in subTablePropertyMap)
                {
                    subMap.PropertyInfo.SetValue(objectToApplyDataTo,
                        Activator.CreateInstance(subMap.PropertyInfo.PropertyType), null);
                }
            }

            /// <summary>
            /// Reads each mapped property by its Uid with the getter that fits its B1ValueType and
            /// sets it on the object. Returns the value of the field whose Uid matches
            /// headerPropertyUid, case-insensitively, as text, or a new GUID when none matches. A
            /// matching field that is not string, integer or enum throws, as does any unlisted
            /// value type.
            /// </summary>
            private static string GetValues(B1Recordset rs, object @object,
                IEnumerable<ObjectGeneratorHelper.PropertyMap> propertyMap,
                string headerPropertyUid)
            {
                // A fresh GUID is the default, so objects without a key still get distinct
                // dictionary keys.
                var retVal = Guid.NewGuid().ToString();
                foreach (var map in propertyMap)
                {
                    switch (map.ValueType)
                    {
                        case B1ValueType.String:
                        case B1ValueType.UserTableAlphanumeric:
                        case B1ValueType.UserTableRemark:
                            var stringValue = rs.GetValueAsString(map.PropertyIdentifier.Uid);
                            map.PropertyInfo.SetValue(@object, stringValue, null);
                            if (headerPropertyUid != null &&
                                headerPropertyUid.ToUpperInvariant() == map.PropertyIdentifier.Uid.ToUpperInvariant())
                            {
                                retVal = stringValue;
                            }
                            break;
                        case B1ValueType.Integer:
                        case B1ValueType.UserTableInteger:
                        case B1ValueType.B1Enum:
                            var integerValue = rs.GetValueAsInteger(map.PropertyIdentifier.Uid);
                            map.PropertyInfo.SetValue(@object, integerValue, null);
                            if (headerPropertyUid != null &&
                                headerPropertyUid.ToUpperInvariant() == map.PropertyIdentifier.Uid.ToUpperInvariant())
                            {
                                // Integer keys are turned into invariant text: 42 becomes "42".
                                retVal = integerValue.ToString(CultureInfo.InvariantCulture);
                            }
                            break;
                        case B1ValueType.Double:
                        case B1ValueType.UserTableQuantity:
                            var doubleValue = rs.GetValueAsDouble(map.PropertyIdentifier.Uid);
                            map.PropertyInfo.SetValue(@object, doubleValue, null);
                            if (headerPropertyUid != null &&
                                headerPropertyUid.ToUpperInvariant() == map.PropertyIdentifier.Uid.ToUpperInvariant())
                            {
                                throw new Exception(
                                    "HeaderProperty was of an unsupported property type (Only string, int and enum are supported)");
                            }
                            break;
                        case B1ValueType.Short:
                            // Read as decimal and given in the property's own type.
                            var shortValue = rs.GetValueAsDecimal(map.PropertyIdentifier.Uid);
                            // Read through decimal and converted to the property's declared type
                            // with Convert.ChangeType; a value that does not fit that type throws.
                            map.PropertyInfo.SetValue(@object, Convert.ChangeType(shortValue, map.PropertyInfo.PropertyType, CultureInfo.InvariantCulture), null);
                            if (headerPropertyUid != null &&
                                headerPropertyUid.ToUpperInvariant() == map.PropertyIdentifier.Uid.ToUpperInvariant())
                            {
                                throw new Exception(
                                    "HeaderProperty was of an unsupported property type (Only string, int and enum are supported)");
                            }
                            break;
                        case B1ValueType.Date:
                        case B1ValueType.UserTableDate:
                            // Uses the Ex getter, so empty values and 1899-12-30 both become
                            // DateTime.MinValue.
                            var dateValue = rs.GetValueAsDateTimeEx(map.PropertyIdentifier.Uid);
                            map.PropertyInfo.SetValue(@object, dateValue, null);
                            if (headerPropertyUid != null &&
                                headerPropertyUid.ToUpperInvariant() == map.PropertyIdentifier.Uid.ToUpperInvariant())
                            {
                                throw new Exception(
                                    "HeaderProperty was of an unsupported property type (Only string, int and enum are supported)");
                            }
                            break;
                        case B1ValueType.Time:
                            var timeValue = rs.GetValueAsB1Time(map.PropertyIdentifier.Uid);
                            map.PropertyInfo.SetValue(@object, timeValue, null);
                            if (headerPropertyUid != null &&
                                headerPropertyUid.ToUpperInvariant() == map.PropertyIdentifier.Uid.ToUpperInvariant())
                            {
                                throw new Exception(
                                    "HeaderProperty was of an unsupported property type (Only string, int and enum are supported)");
                            }
                            break;
                        case B1ValueType.Boolean:
                        case B1ValueType.UserTableBoolean:
                            // Only "Y" or "y" sets the property to true.
                            var boolValue = rs.GetValueAsBoolean(map.PropertyIdentifier.Uid);
                            map.PropertyInfo.SetValue(@object, boolValue, null);
                            if (headerPropertyUid != null &&
                                headerPropertyUid.ToUpperInvariant() == map.PropertyIdentifier.Uid.ToUpperInvariant())
                            {
                                throw new Exception(
                                    "HeaderProperty was of an unsupported property type (Only string, int and enum are supported)");
                            }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                return retVal;
            }
        }

        #endregion

        #region Cache handling

        /// <summary>
        /// Clears every lazy cache and returns the counter to the first row; the constructors call
        /// it before each attempt to get a recordset.
        /// </summary>
        private void ResetCache()
        {
            _cachedFieldsByFieldName = null;
            _cachedFieldsByIndex = null;
            _cachedfieldCollection = null;
            _cachedRecordCount = null;
            _cachedFieldsCount = null;
            _counter = 0;
        }

        /// <summary>
        /// Counted once from the cached field collection, under the instance lock the first time.
        /// </summary>
        private int CachedFieldsCount
        {
            get
            {
                if (!_cachedFieldsCount.HasValue)
                {
                    lock (this)
                    {
                        _cachedFieldsCount = CachedFieldCollection.Count;
                    }
                }

                return _cachedFieldsCount.Value;
            }
        }

        /// <summary>
        /// The first read takes the count from COM under the lock; later reads use the stored
        /// value.
        /// </summary>
        private int CachedRecordCount
        {
            get
            {
                if (!_cachedRecordCount.HasValue)
                {
                    lock (this)
                    {
                        _cachedRecordCount = _innerRecordset.RecordCount;
                    }
                }

                return _cachedRecordCount.Value;
            }
        }

        /// <summary>
        /// Loads the COM field collection on first use and returns the same object afterwards.
        /// </summary>
        private Fields CachedFieldCollection
        {
            get
            {
                return _cachedfieldCollection ?? (_cachedfieldCollection = _innerRecordset.Fields);
            }
        }

        /// <summary>
        /// Creates the name cache on first use, asks COM for a field only on a miss, and stores it
        /// under the upper-cased name. "CardCode" followed by "cardcode" costs one COM lookup, made
        /// with the casing of the first request.
        /// </summary>
        private Field GetCachedFieldByFieldName(string fieldName)
        {
            lock (this)
            {
                if (_cachedFieldsByFieldName == null)
                {
                    _cachedFieldsByFieldName = new Dictionary<string, Field>();
                }

                var fieldNameToUpper = fieldName.ToUpperInvariant();
                if (!_cachedFieldsByFieldName.ContainsKey(fieldNameToUpper))
                {
                    var field = CachedFieldCollection.Item(fieldName);
                    _cachedFieldsByFieldName.Add(fieldNameToUpper, field);
                }

                return _cachedFieldsByFieldName[fieldNameToUpper];
            }
        }

        /// <summary>
        /// Creates the index cache on first use and asks COM for each index only once.
        /// </summary>
        private Field GetCachedFieldByIndex(int index)
        {
            lock (this)
            {
                if (_cachedFieldsByIndex == null)
                {
                    _cachedFieldsByIndex = new Dictionary<int, Field>();
                }

                if (!_cachedFieldsByIndex.ContainsKey(index))
                {
                    var field = CachedFieldCollection.Item(index);
                    _cachedFieldsByIndex.Add(index, field);
                }

                return _cachedFieldsByIndex[index];
            }
        }
        #endregion





        /// <summary>
        /// Gets the next integer for use in the code field
        /// </summary>
        /// <param name="userTable">Required to have start and end with [] - e.g. [@TWVTCOMPLETION]</param>
        public static int GetNextAutoCode(string userTable)
        {
            // ref: https://help.sap.com/business-one/sap_help_2007b_370_en_us/Help_files/TOOLS/SDK_GUIDE/4a DATA_I/DI_Guide/Data/Programming_with_DI.htm#3
            // 3.1.2 Generating Code and NameObject Keys
            if (!userTable.StartsWith("[@"))
            {
                // Only the "[@" prefix is checked, so "@TBL" throws while "[@TBL" passes on to the
                // query.
                throw new Exception("When calling getNextAutoCode the table must be written [@TABLENAME]: " + userTable);
            }
            // On HANA every Code is read and the next number is worked out in memory rather than
            // in SQL.
            if (SBO.AddonLogic.Addon.IsHanaConnection)
            {
                return GetNextAutoCodeWithNameTakenIntoAccountHana(userTable);
            }
            // Only codes for which ISNUMERIC is 1 are considered; for codes 1, 7 and "A3" the
            // result is 8, and for an empty table 1, as on HANA.
            return GetIntegerValueFromSQL(string.Format("SELECT COALESCE(MAX(CAST(code AS INT)), 0)+1 as nextcode FROM {0} WHERE ISNUMERIC(Code)=1", userTable));
        }

        /// <summary>
        /// Every Code of the table is read as text, then GetHighestNumberFromStringArray picks the
        /// next number.
        /// </summary>
        private static int GetNextAutoCodeWithNameTakenIntoAccountHana(string userTable)
        {
            return GetHighestNumberFromStringArray(GetArrayAsStrings(string.Format("SELECT Code FROM {0}", userTable)));
        }

        /// <summary>
        /// Takes the largest value that Int32.TryParse accepts, starting from 0, and adds one.
        /// ["005", "12", "X"] gives 13; an empty array or one with only "-4" gives 1.
        /// </summary>
        private static int GetHighestNumberFromStringArray(string[] stringNumbers)
        {
            int highest = 0;

            foreach (string s in stringNumbers)
            {
                int i;
                if (Int32.TryParse(s, out i))
                {
                    if (i > highest)
                    {
                        highest = i;
                    }
                }
            }

            highest++;
            return highest;
        }

        /// <summary>
        /// Gets an string with leading zero
        /// </summary>
        /// <param name="userTable">Required to have start and end with [] - e.g. [@TWVTCOMPLETION]</param>
        /// <returns>e.g. 00000089</returns>
        public static string GetNextAutoCodeWithLeadingZeroes(string userTable)
        {
            // Adds the leading zeros to the next code; 89 becomes "00000089".
            return AddZeroesToNextCode(GetNextAutoCode(userTable));
        }

        public static string AddZeroesToNextCode(int nextCode)
        {
            // Pads to at least eight characters without cutting longer numbers: 123456789 stays
            // "123456789".
            return nextCode.ToString().PadLeft(8, Convert.ToChar("0"));
        }
    }

}
