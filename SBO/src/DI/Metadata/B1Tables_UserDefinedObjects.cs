/*
 * Registers SAP Business One user-defined objects (UDOs) through the DI API's UserObjectsMD
 * object. It also keeps a static, case-insensitive cache of the registered UDOs, read from the
 * OUDO and UDO1 tables. Every AddMasterDataUdo and AddDocumentUdo overload routes into one private
 * Add, which strips table prefixes and looks the code up in the cache. For an existing UDO, Add
 * first adds missing child tables and then updates name, delete and log settings. Otherwise it
 * validates the input and creates the UDO, retrying once on error -1120. Each successful change
 * sets the caller's metadataChanges flag, updates the cached UdoEntry and raises the static
 * UdoAdded or UdoUpdated event.
 */
using System;
using SAPbobsCOM;

namespace SBO.DI.Metadata
{
    #region B1Metadata event handling

	/// <summary>
	/// Payload of UdoAdded: the UDO code and the name exactly as passed to Add, before the title is
	/// sanitised.
	/// </summary>
	internal class UdoAddedEventArgs : EventArgs
    {
        #region Properties

        public string Udo { get; private set; }

        public string Description { get; private set; }

        #endregion

        #region Constructors

        public UdoAddedEventArgs(string udo, string description)
        {
            Udo = udo;
            Description = description;
        }

        #endregion
    }

    /// <summary>
    /// Payload of UdoUpdated. UpdateUdo passes the name as given by the caller, while
    /// UpdateUdoLines passes the name held in the cached entry.
    /// </summary>
    internal class UdoUpdatedEventArgs : EventArgs
    {
        #region Properties

        public string Udo { get; private set; }

        public string Description { get; private set; }

        #endregion

        #region Constructors

        public UdoUpdatedEventArgs(string udo, string description)
        {
            Udo = udo;
            Description = description;
        }
        #endregion
    }

    #endregion

    public abstract class UserDefinedObjects
    {
        #region B1Metadata event handling

        #region Delegates

        internal delegate void UdoAddedDelegate(UdoAddedEventArgs e);

        internal delegate void UdoUpdatedDelegate(UdoUpdatedEventArgs e);

        #endregion

        #region Events

        /// <summary>
        /// Static, so one subscriber sees changes made through every caller of this class. Both
        /// events are raised only after the DI API call has returned 0.
        /// </summary>
        internal static event UdoAddedDelegate UdoAdded;

        internal static event UdoUpdatedDelegate UdoUpdated;

        #endregion

        #endregion

        #region Static

        #region Fields

        /// <summary>
        /// Keyed by UDO code with InvariantCultureIgnoreCase comparison and filled on first use by
        /// GetAllUdos; null means not loaded yet. Add, UpdateUdo and UpdateUdoLines edit the
        /// entries in place instead of reloading.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, UdoEntry> _cachedUdos;

        #endregion

        #region Methods

        #region General

        /// <summary>
        /// Answered from the cache and ignoring case, so a UDO registered by other means after the
        /// cache was loaded is not seen until ClearCache.
        /// </summary>
        public static bool ExistUserObject(string uid)
        {
            return GetAllUdos().ContainsKey(uid);
        }

        /// <summary>
        /// Limits are 20 characters for uid, 100 for title and 19 for table, checked after Add has
        /// removed the table prefix. A null uid, title or table throws NullReferenceException at
        /// Length. Only master data and document types pass, and the table must already report the
        /// matching type through UserDefinedTables.
        /// </summary>
        private static void CheckInput(BoUDOObjType type, string uid, string title, string table)
        {
            if (uid.Length > 20)
            {
                throw new Exception("Error during creation of user object: uid too long");
            }

            if (title.Length > 100)
            {
                throw new Exception("Error during creation of user object: Name too long");
            }

            if (table.Length > 19)
            {
                throw new Exception("Error during creation of user object: tablename too long");
            }

            switch (type)
            {
                case BoUDOObjType.boud_MasterData:
                    if (!UserDefinedTables.IsTableMasterDataType(table))
                    {
                        throw new Exception("Error during creation of user object: table is not of type MasterData");
                    }
                    break;
                case BoUDOObjType.boud_Document:
                    if (!UserDefinedTables.IsTableDocumentType(table))
                    {
                        throw new Exception("Error during creation of user object: table is not of type Document");
                    }
                    break;
                // Any other BoUDOObjType is rejected here, so Add creates only master data and
                // document UDOs.
                default:
                    throw new Exception("Error during creation of user object: Unknow objectType");
            }
        }

        /// <summary>
        /// Each call returns a fresh DI API object; every caller drops its reference and forces a
        /// collection in a finally block.
        /// </summary>
        static UserObjectsMD CreateTemplateUserObject()
        {
            return (UserObjectsMD)Connection.SboCompany.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
        }

        //masterdata with linesupport
        #region Overloads

        public static void AddMasterDataUdo(string uid, string title, string table, bool canCancel, bool canDelete, bool canYearTransfer, UserDefinedObjectsSearchFields searchFields, ref bool metadataChanges)
        {
            // The master data overloads always pass false for canClose and manageSeries. They
            // differ only in whether a log table and child-table lines are given, with null
            // standing for none.
            Add(BoUDOObjType.boud_MasterData, uid, title, table, canCancel, false, canDelete, canYearTransfer, false, searchFields, null, null, ref metadataChanges);
        }

        public static void AddMasterDataUdo(string uid, string title, string table, bool canCancel, bool canDelete, bool canYearTransfer, UserDefinedObjectsSearchFields searchFields, string logTable, ref bool metadataChanges)
        {
            Add(BoUDOObjType.boud_MasterData, uid, title, table, canCancel, false, canDelete, canYearTransfer, false, searchFields, logTable, null, ref metadataChanges);
        }

        public static void AddMasterDataUdo(string uid, string title, string table, bool canCancel, bool canDelete, bool canYearTransfer, UserDefinedObjectsSearchFields searchFields, UserDefinedObjectsLines udoLines, ref bool metadataChanges)
        {
            Add(BoUDOObjType.boud_MasterData, uid, title, table, canCancel, false, canDelete, canYearTransfer, false, searchFields, null, udoLines, ref metadataChanges);
        }

        public static void AddMasterDataUdo(string uid, string title, string table, bool canCancel, bool canDelete, bool canYearTransfer, UserDefinedObjectsSearchFields searchFields, string logTable, UserDefinedObjectsLines udoLines, ref bool metadataChanges)
        {
            Add(BoUDOObjType.boud_MasterData, uid, title, table, canCancel, false, canDelete, canYearTransfer, false, searchFields, logTable, udoLines, ref metadataChanges);
        }
        #endregion
        
        #region Overloads

        /// <summary>
        /// The document overloads forward every flag unchanged; name becomes the UDO title after
        /// sanitising in Add.
        /// </summary>
        public static void AddDocumentUdo(string uid, string name, string table, bool canCancel, bool canClose, bool canDelete, bool canYearTransfer, bool canMangeSeries, UserDefinedObjectsSearchFields searchFields, ref bool metadataChanges)
        {
            Add(BoUDOObjType.boud_Document, uid, name, table, canCancel, canClose, canDelete, canYearTransfer, canMangeSeries, searchFields, null, null, ref metadataChanges);
        }

        public static void AddDocumentUdo(string uid, string name, string table, bool canCancel, bool canClose, bool canDelete, bool canYearTransfer, bool canMangeSeries, UserDefinedObjectsSearchFields searchFields, string logTable, ref bool metadataChanges)
        {
            Add(BoUDOObjType.boud_Document, uid, name, table, canCancel, canClose, canDelete, canYearTransfer, canMangeSeries, searchFields, logTable, null, ref metadataChanges);
        }

        public static void AddDocumentUdo(string uid, string name, string table, bool canCancel, bool canClose, bool canDelete, bool canYearTransfer, bool canMangeSeries, UserDefinedObjectsSearchFields searchFields, UserDefinedObjectsLines udoLines, ref bool metadataChanges)
        {
            Add(BoUDOObjType.boud_Document, uid, name, table, canCancel, canClose, canDelete, canYearTransfer, canMangeSeries, searchFields, null, udoLines, ref metadataChanges);
        }

        public static void AddDocumentUdo(string uid, string name, string table, bool canCancel, bool canClose, bool canDelete, bool canYearTransfer, bool canMangeSeries, UserDefinedObjectsSearchFields searchFields, string logTable, UserDefinedObjectsLines udoLines, ref bool metadataChanges)
        {
            Add(BoUDOObjType.boud_Document, uid, name, table, canCancel, canClose, canDelete, canYearTransfer, canMangeSeries, searchFields, logTable, udoLines, ref metadataChanges);
        }
        #endregion
        
        #region Update
        
        /// <summary>
        /// Adds to the registered UDO only those tables from udoLines that are not yet child
        /// tables, comparing names case-insensitively. Child tables already present keep their log
        /// table names here. Throws UdoException when the UDO cannot be loaded by code or the
        /// update fails.
        /// </summary>
        private static void UpdateUdoLines(UdoEntry udoEntry, UserDefinedObjectsLines udoLines, ref bool metadataChanges)
        {
            var template = CreateTemplateUserObject();
            try
            {
                if (template.GetByKey(udoEntry.Code))
                {
                    UserObjectMD_ChildTables childTables = template.ChildTables;
                    // Counted before any line is added; the count decides whether the first new
                    // table needs childTables.Add.
                    var existingUdoLinesCount = childTables.Count;

                    //lines in udoLines.Keys that are not yet registered on the udo
                    var linesToAdd = System.Linq.Enumerable.ToList(
                        System.Linq.Enumerable.Select(udoLines.Keys, x => x.ToUpperInvariant())
                    );

                    // linesToAdd ends up holding only the table names that are new to the UDO,
                    // because every already-registered child table is removed from it here.
                    for (int i = 0; i < childTables.Count; i++)
                    {
                        childTables.SetCurrentLine(i);
                        linesToAdd.Remove(childTables.TableName.ToUpperInvariant());
                    }

                    // The child-table collection exposes one current line. With no registered
                    // tables, the first new table fills that line and each later one calls Add
                    // first. For example, 0 existing and 2 new gives one Add call, while 2
                    // existing and 2 new gives two.
                    bool firstLineAvailable = existingUdoLinesCount > 0;

                    foreach (var tableName in linesToAdd)
                    {
                        if (firstLineAvailable)
                        {
                            //we have more then 1 line
                            childTables.Add();
                        }

                        firstLineAvailable = true;

                        // linesToAdd holds upper-cased names, so the original key is looked up
                        // case-insensitively to keep its spelling and its log table.
                        var udoLine = System.Linq.Enumerable.First(udoLines, x => x.Key.ToUpperInvariant() == tableName);
                        var logTableName = udoLine.Value;

                        childTables.TableName = udoLine.Key;
                        // A null log table is written as an empty string.
                        childTables.LogTableName = logTableName == null ? string.Empty : logTableName;
                    }

                    if (template.Update() == 0)
                    {
                        // Cached lines store upper-cased table and log names, the form
                        // LinesHasChanged compares against.
                        udoEntry.Lines.AddRange(System.Linq.Enumerable.Select(linesToAdd, tableName =>
                        {
                            var udoLine = new UdoLineEntry
                            {
                                Code = udoEntry.Code,
                                TableName = tableName
                            };

                            var udoLineData = System.Linq.Enumerable.First(udoLines, x => x.Key.ToUpperInvariant() == tableName);

                            udoLine.LogName = udoLineData.Value == null ? string.Empty : udoLineData.Value.ToUpperInvariant();

                            return udoLine;
                        }));

                        metadataChanges = true;

                        if (UdoUpdated != null)
                        {
                            UdoUpdated(new UdoUpdatedEventArgs(udoEntry.Code, udoEntry.Name));
                        }

                        // Returning here keeps the success path from reaching the throws below.
                        return;
                    }

                    throw new UdoException("Error updating UDO", udoEntry.Code, GetLastError.ErrorNumberAndDescription);
                }
                // Reached when GetByKey finds no UDO with this code.
                throw new UdoException("Error updating UDO", udoEntry.Code, GetLastError.ErrorNumberAndDescription);
            }
            finally
            {
                template = null;
                // The reference is dropped and a collection is forced on success and on throw
                // alike.
                GC.Collect();
            }
        }

        #endregion

        
        #region Add
        
        /// <summary>
        /// retry defaults to true, and the recursive call passes false, so creation is attempted at
        /// most twice.
        /// </summary>
        private static void Add(
                BoUDOObjType type,
                string uid,
                string name,
                string table,
                bool isCancel,
                bool isClose,
                bool isDelete,
                bool isYearTransfer,
                bool isManageSeries,
                UserDefinedObjectsSearchFields searchFields,
                string logTable,
                UserDefinedObjectsLines udoLines,
                ref bool metadataChanges,
                bool retry = true)
        {
            // Prefixes are removed before the cache lookup and CheckInput, so comparisons and
            // length limits apply to the bare names.
            table = MetaDataHelper.RemoveTablePrefix(table);
            logTable = MetaDataHelper.RemoveTablePrefix(logTable);
            udoLines = MetaDataHelper.RemoveTablePrefix(udoLines);

            var existingUdo = GetUdoObject(uid);
            if (existingUdo != null)
            {
                // The comparison uses the sanitised title, as the SDK stores it.
                bool updateUdo = existingUdo.NeedChanges(RemoveInvalidCharsFromTitleDueToSdkLimitation(name), isDelete, logTable);

                // Runs before UpdateUdo because UpdateUdo replaces entry.Lines with udoLines, and
                // LinesHasChanged reads that list.
                if (udoLines != null && LinesHasChanged(existingUdo, udoLines))
                {
                    UpdateUdoLines(existingUdo, udoLines, ref metadataChanges);
                }

                // A change to the lines alone has already been written above; UpdateUdo runs only
                // for differences in name, delete flag or logging.
                if (updateUdo)
                {
                    UpdateUdo(existingUdo, uid, name, isDelete, logTable, udoLines, ref metadataChanges);
                }

                // An existing UDO never reaches CheckInput. Its type, table, cancel, close,
                // year-transfer and series flags and its search fields are neither compared nor
                // changed.
                return;
            }

            CheckInput(type, uid, name, table);

            UserObjectsMD sboUdo = CreateTemplateUserObject();

            try
            {
                sboUdo.Code = uid;
                // Uses the same sanitising as the comparison in NeedChanges, so repeating Add with
                // the same title finds no name change.
                sboUdo.Name = RemoveInvalidCharsFromTitleDueToSdkLimitation(name);
                sboUdo.ObjectType = type;
                sboUdo.TableName = table;

                sboUdo.CanCancel = isCancel ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                sboUdo.CanClose = isClose ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;

                UserObjectMD_FindColumns findColumns;

                sboUdo.CanDelete = isDelete ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                sboUdo.CanYearTransfer = isYearTransfer ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                sboUdo.ManageSeries = isManageSeries ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;

                // Find is switched on only when searchFields is given; each key and value becomes
                // one find column's alias and description.
                if (searchFields != null)
                {
                    sboUdo.CanFind = BoYesNoEnum.tYES;
                    findColumns = sboUdo.FindColumns;

                    foreach (string key in searchFields.Keys)
                    {
                        findColumns.ColumnAlias = key;
                        findColumns.ColumnDescription = searchFields[key];
                        findColumns.Add();
                    }
                }

                // Logging is switched on only for a non-empty log table; otherwise CanLog keeps
                // the template's value.
                if (!string.IsNullOrEmpty(logTable))
                {
                    sboUdo.CanLog = BoYesNoEnum.tYES;
                    sboUdo.LogTableName = logTable;
                }

                //loop through the udolines
                if (udoLines != null)
                {
                    UserObjectMD_ChildTables childTables = sboUdo.ChildTables;
                    foreach (string key in udoLines.Keys)
                    {
                        childTables.TableName = key;
                        childTables.LogTableName = udoLines[key];
                        childTables.Add();
                    }
                }

                // The DI API returns 0 on success.
                if (sboUdo.Add() == 0)
                {
                    // The check keeps Dictionary.Add from throwing on a duplicate code.
                    if (!_cachedUdos.ContainsKey(uid))
                    {
                        // The cached name is taken from sboUdo.Name, that is, the sanitised title.
                        var entry = new UdoEntry(uid, sboUdo.Name, type)
                        {
                            CanDelete = isDelete,
                            CanLog = !string.IsNullOrEmpty(logTable),
                            LogTable = logTable
                        };

                        if (udoLines != null)
                        {
                            // Table and log names are upper-cased so that later LinesHasChanged
                            // calls match them.
                            entry.Lines.AddRange(System.Linq.Enumerable.Select(udoLines, x => new UdoLineEntry
                            {
                                Code = entry.Code,
                                TableName = x.Key.ToUpperInvariant(),
                                LogName = x.Value == null ? string.Empty : x.Value.ToUpperInvariant()
                            }));
                        }

                        _cachedUdos.Add(uid, entry);
                    }

                    metadataChanges = true;

                    if (UdoAdded != null)
                    {
                        UdoAdded(new UdoAddedEventArgs(uid, name));
                    }
                }
                else
                {
                    // Only error number -1120 leads to one more attempt with retry set to false.
                    // Any other error, or a second failure, throws with the SDK's error
                    // description.
                    if (retry && GetLastError.ErrorNumber == -1120)
                    {
                        sboUdo = null;
                        GC.Collect();
                        SBO.Logging.Log.WriteDefaultLogEntry("Retry of creating UDO: " + uid);
                        // The nested call repeats the prefix removal and the cache lookup before
                        // trying again.
                        Add(type, uid, name, table, isCancel, isClose, isDelete, isYearTransfer, isManageSeries, searchFields, logTable, udoLines, ref metadataChanges, false);
                    }
                    else
                    {
                        throw new Exception(string.Format("Error creating UDO: {0} - {1} ({2})", uid, name, new GetLastError().Description));
                    }
                }
            }
            finally
            {
                sboUdo = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// Returns a value indicating whether there's any lines in the UDO 
        /// which are not part of the udoLines collection
        /// </summary>
        private static bool LinesHasChanged(UdoEntry udoEntry, UserDefinedObjectsLines udoLines)
        {
            // Checks each requested pair against the cached lines, ignoring case and treating a
            // null log name as empty. Returns true at the first pair with no match. For example,
            // requested ("LINES", "LOG1") against cached ("LINES", "") counts as a change. Cached
            // lines absent from udoLines are not considered.
            foreach (var names in udoLines)
            {
                if (!System.Linq.Enumerable.Any(udoEntry.Lines, x => x.TableName.ToUpperInvariant() == names.Key.ToUpperInvariant()
                    && x.LogName.ToUpperInvariant() == (names.Value == null ? string.Empty : names.Value.ToUpperInvariant())))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reloads the UDO by code and rewrites its name, delete flag and logging. Child-table log
        /// names are rewritten only when a log table and udoLines are both given. When GetByKey
        /// finds nothing, the method returns without change or exception. A failed Update throws
        /// UdoException.
        /// </summary>
        private static void UpdateUdo(UdoEntry entry, string uid, string name, bool canDelete, string logTable, UserDefinedObjectsLines udoLines, ref bool metadataChanges)
        {
            UserObjectsMD template = (UserObjectsMD)Connection.SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserObjectsMD);
            {

                try
                {
                    if (template.GetByKey(uid))
                    {
                        template.Name = RemoveInvalidCharsFromTitleDueToSdkLimitation(name);
                        template.CanDelete = canDelete ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                        if (!string.IsNullOrEmpty(logTable))
                        {
                            template.CanLog = BoYesNoEnum.tYES;
                            template.LogTableName = logTable;
                            if (udoLines != null)
                            {
                                UserObjectMD_ChildTables childTables = template.ChildTables;
                                for (int i = 0; i < childTables.Count; i++)
                                {
                                    childTables.SetCurrentLine(i);
                                    foreach (var names in udoLines)
                                    {
                                        // Compared with ==, so the match is case-sensitive.
                                        if (childTables.TableName == names.Key)
                                        {
                                            childTables.LogTableName = names.Value;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An empty or null log table switches logging off.
                            template.CanLog = BoYesNoEnum.tNO;
                        }

                        //update the UDO
                        if (template.Update() == 0)
                        {
                            entry.Name = template.Name;
                            entry.CanDelete = canDelete;
                            entry.CanLog = !string.IsNullOrEmpty(logTable);
                            entry.LogTable = logTable;
                            // The cached lines are rebuilt from udoLines with keys and log names
                            // as given, not upper-cased. When udoLines is null, the list ends up
                            // empty.
                            entry.Lines = new System.Collections.Generic.List<UdoLineEntry>();

                            if (udoLines != null)
                            {
                                entry.Lines.AddRange(System.Linq.Enumerable.Select(udoLines, x =>
                                    new UdoLineEntry
                                    {
                                        Code = entry.Code,
                                        TableName = x.Key,
                                        LogName = x.Value == null ? string.Empty : x.Value
                                    }
                                ));
                            }

                            metadataChanges = true;

                            if (UdoUpdated != null)
                            {
                                UdoUpdated(new UdoUpdatedEventArgs(uid, name));
                            }
                        }
                        else
                        {
                            throw new UdoException("Error updating UDO", uid, GetLastError.ErrorNumberAndDescription);
                        }
                    }


                }
                finally
                {
                    template = null;
                    GC.Collect();
                }
            }
        }
        /// <summary>
        /// Returns null when the cache has no UDO with this code, compared ignoring case.
        /// </summary>
        private static UdoEntry GetUdoObject(string uid)
        {
            UdoEntry udoEntry;

            if (GetAllUdos().TryGetValue(uid, out udoEntry))
            {
                return udoEntry;
            }

            return null;
        }

        /// <summary>
        /// Have to remove all invalid chars. SDK produce error if the name contains 
        /// invalid chars, but area able to complete dialog, if need to run multiply times.
        /// The name can not be longer then 100 chars.
        /// </summary>
        static string RemoveInvalidCharsFromTitleDueToSdkLimitation(string title)
        {
            // Each listed character becomes an underscore and the length stays the same; the
            // 100-character limit is checked in CheckInput. For example, "Orders/Lines #1" becomes
            // "Orders_Lines__1".
            title = title.Replace(' ', '_');
            title = title.Replace(':', '_');
            title = title.Replace('-', '_');
            title = title.Replace('<', '_');
            title = title.Replace('>', '_');
            title = title.Replace('&', '_');
            title = title.Replace('/', '_');
            title = title.Replace('\\', '_');
            title = title.Replace(':', '_');
            title = title.Replace(';', '_');
            title = title.Replace('.', '_');
            title = title.Replace(',', '_');
            title = title.Replace('*', '_');
            title = title.Replace('\'', '_');
            title = title.Replace('"', '_');
            title = title.Replace('@', '_');
            title = title.Replace('#', '_');
            title = title.Replace('!', '_');
            title = title.Replace('+', '_');
            title = title.Replace('?', '_');
            title = title.Replace('|', '_');
            return title;
        }

        public static System.Collections.Generic.Dictionary<string, UdoEntry> GetAllUdos()
        {
            // The first call queries the database; later calls reuse the cache until ClearCache
            // sets it back to null.
            return _cachedUdos ?? (_cachedUdos = GetAllUdosFromDatabase());
        }

        private static System.Collections.Generic.Dictionary<string, UdoEntry> GetAllUdosFromDatabase()
        {
            // Codes are keyed ignoring case, so two records whose codes differ only in case make
            // ToDictionary throw.
            return System.Linq.Enumerable.ToDictionary(
                B1Recordset.ObjectGenerator<UdoEntry>.GetRecords(),
                x => x.Code,
                x => x,
                System.StringComparer.InvariantCultureIgnoreCase
            );
        }
        #endregion

        #region Remove
        /// <summary>
        /// Returns without change when no UDO has this code. A failed Remove throws UdoException.
        /// The cached entry is not removed here.
        /// </summary>
        public static void Remove(string uid, ref bool metadataChanges)
        {
            try
            {
                UserObjectsMD template = (UserObjectsMD)Connection.SboCompany.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
                if (template.GetByKey(uid))
                {
                    if (template.Remove() != 0)
                    {
                        throw new UdoException("Error removing udo", uid, GetLastError.ErrorNumberAndDescription);
                    }
                    metadataChanges = true;
                }
            }
            finally
            {
                GC.Collect();
            }
        }
        #endregion

        /// <summary>
        /// The next GetAllUdos call reloads from the database.
        /// </summary>
        public static void ClearCache()
        {
            _cachedUdos = null;
        }

        /// <summary>
        /// Returns null for an unknown code.
        /// </summary>
        public static BoUDOObjType? GetUdoType(string udoCode)
        {
            UdoEntry entry = GetUdoObject(udoCode);

            if (entry != null)
            {
                return entry.Type;
            }

            return null;
        }

        #endregion

        #endregion

        #endregion

        /// <summary>
        /// All members in use are static; the protected constructor leaves only derived classes
        /// able to instantiate.
        /// </summary>
        protected UserDefinedObjects()
        {
        }
    }

    /// <summary>
    /// One row of OUDO, mapped by the B1Field attributes, with its child-table rows from UDO1 in
    /// Lines.
    /// </summary>
    [B1Table("OUDO")]
    public class UdoEntry : IB1Object
    {
        #region Instance
        #region Properties

        [B1Field("Code")]
        public string Code { get; set; }

        [B1Field("Name")]
        public string Name { get; set; }

        [B1Field("CanDelete")]
        public bool CanDelete { get; set; }

        [B1Field("CanLog")]
        public bool CanLog { get; set; }

        [B1Field("LogTable")]
        public string LogTable { get; set; }

        [B1Field("TYPE")]
        public BoUDOObjType Type { get; set; }
        #endregion

        #region Methods
        #region General


        /// <summary>
        /// UDO1 rows whose Code equals this entry's Code.
        /// </summary>
        [B1SubTable("UDO1", "Code", "Code")]
        public System.Collections.Generic.List<UdoLineEntry> Lines { get; set; }

        #endregion
        #endregion

        #region Constructors

        /// <summary>
        /// Leaves Lines null.
        /// </summary>
        public UdoEntry()
        {

        }
        /// <summary>
        /// Lines starts empty so the AddRange calls in Add and UpdateUdoLines have a list to
        /// extend.
        /// </summary>
        public UdoEntry(string code, string name, BoUDOObjType type)
        {
            Code = code;
            Name = name;
            Type = type;
            Lines = new System.Collections.Generic.List<UdoLineEntry>();
        }
        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// Reports a change when the name (sanitised by the caller), the delete flag, logging or
        /// the log table differ from the registered ones.
        /// </summary>
        internal bool NeedChanges(string name, bool canDelete, string logTable)
        {
            name.Replace(" ", "_");
            // Name is compared case-sensitively. CanLog == IsNullOrEmpty(logTable) is true when
            // the logging state disagrees with whether a log table was given; for example, CanLog
            // true with logTable "" reports a change. The log table is compared ignoring case only
            // while logging is on.
            return Name != name || CanDelete != canDelete || CanLog == string.IsNullOrEmpty(logTable)
                || CanLog && !string.Equals(LogTable, logTable, System.StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }

    /// <summary>
    /// One row of UDO1, holding a child table of a UDO and its log table.
    /// </summary>
    [B1Table("UDO1")]
    public class UdoLineEntry : IB1Object
    {
        #region Properties

        [B1Field("Code")]
        public string Code { get; set; }

        [B1Field("TableName")]
        public string TableName { get; set; }

        /// <summary>
        /// Written as an empty string when no log table is given.
        /// </summary>
        [B1Field("LogName")]
        public string LogName { get; set; }
        #endregion
    }
}
