/*
 * Creates and removes user-defined keys on tables of an SAP Business One company through the DI
 * API UserKeysMD object. A static list of existing keys, read from OUKD with names upper-cased, is
 * loaded lazily. ExistKey uses that list so Add can skip a key that is already known. A successful
 * Add appends the new key to the list and raises the static KeyAdded event. Removal by name first
 * reads the numeric key id from OUKD with SQL and then removes by table and id; ClearCache forces
 * the list to be reloaded.
 */
using System;

namespace SBO.DI.Metadata
{
    public abstract class UserDefinedKeys
    {
        #region B1Metadata event handling

        #region Delegates

        internal delegate void KeyAddedDelegate(KeyAddedEventArgs e);

        #endregion

        #region Events

        /// <summary>
        /// Static, and raised only after the DI API reports success.
        /// </summary>
        internal static event KeyAddedDelegate KeyAdded;

        #endregion

        #endregion

        #region Static

        #region Fields

        /// <summary>
        /// Entries loaded from the database have upper-cased table names and key aliases; null
        /// means not loaded yet.
        /// </summary>
        static System.Collections.Generic.List<KeyEntry> _cachedUserDefinedKeys;

        #endregion

        #region Methods

        #region General

        #region Add

        /// <summary>
        /// Single-field form that wraps the field in a one-item list.
        /// </summary>
        public static void Add(string keyName, string tableName, string field, bool unique, ref bool metadataChanges)
        {
            System.Collections.Generic.List<string> fields = new System.Collections.Generic.List<string>();
            fields.Add(field);
            Add(keyName, tableName, fields, unique, ref metadataChanges);
        }

        /// <summary>
        /// Returns without change when a key with this name already exists on the table, ignoring
        /// case. Fields and uniqueness are not compared in that case. Error -1120 leads to one more
        /// attempt with retry set to false; any other error or a second failure throws
        /// UdkException.
        /// </summary>
        public static void Add(string keyName, string tableName, System.Collections.Generic.List<string> field, bool unique, ref bool metadataChanges, bool retry = true)
        {
            tableName = MetaDataHelper.RemoveTablePrefix(tableName);
            field = MetaDataHelper.RemoveFieldPrefix(field);

            if (ExistKey(tableName, keyName))
            {
                return;
            }

            SAPbobsCOM.UserKeysMD sboUserKey = (SAPbobsCOM.UserKeysMD)Connection.SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserKeys);

            try
            {
                sboUserKey.TableName = tableName;
                sboUserKey.KeyName = keyName;

                // The elements collection exposes one current line, so the first field fills it
                // and each later field calls Add first; three fields give two Add calls.
                bool first = true;
                SAPbobsCOM.UserKeysMD_Elements elements = sboUserKey.Elements;

                foreach (string tableField in field)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        elements.Add();
                    }

                    elements.ColumnAlias = tableField;
                }

                sboUserKey.Unique = unique ? SAPbobsCOM.BoYesNoEnum.tYES : SAPbobsCOM.BoYesNoEnum.tNO;

                // The DI API returns 0 on success.
                if (sboUserKey.Add() == 0)
                {
                    // Repeats the ExistKey comparison so the cached list gets no duplicate entry.
                    if (!System.Linq.Enumerable.Any(
                        GetAllUserDefinedKeys(),
                        key => (
                            MetaDataHelper.RemoveTablePrefix(key.TableName) == tableName.ToUpperInvariant() &&
                            key.KeyAlias == keyName.ToUpperInvariant()
                        )
                    ))
                    {
                        // TableName is stored without the prefix here, whereas entries read from the
                        // database may carry one. The lookup compares both without it.
                        _cachedUserDefinedKeys.Add(new KeyEntry(tableName.ToUpperInvariant(), keyName.ToUpperInvariant()));
                    }

                    metadataChanges = true;

                    if (KeyAdded != null)
                    {
                        KeyAdded(new KeyAddedEventArgs(keyName, tableName, field.ToArray()));
                    }
                }
                else
                {
                    // The nested call repeats prefix removal and the ExistKey check before trying
                    // again.
                    if (retry && GetLastError.ErrorNumber == -1120)
                    {
                        sboUserKey = null;
                        GC.Collect();
                        SBO.Logging.Log.WriteDefaultLogEntry("Retry of creating key: " + keyName);
                        Add(keyName, tableName, field, unique, ref metadataChanges, false);
                    }
                    else
                    {
                        throw new UdkException("Error adding udk", keyName, tableName, string.Join(", ", field.ToArray()), unique, GetLastError.ErrorNumberAndDescription);
                    }
                }
            }
            finally
            {
                sboUserKey = null;
                GC.Collect();
            }
        }

        #endregion

        #region Remove

        /// <summary>
        /// The arguments are upper-cased and the cached names already are, so the match ignores
        /// case. Prefixes are stripped on both sides before comparing.
        /// </summary>
        public static bool ExistKey(string tableName, string keyName)
        {
            tableName = MetaDataHelper.RemoveTablePrefix(tableName);

            return System.Linq.Enumerable.Any(
                GetAllUserDefinedKeys(),
                key => (
                    MetaDataHelper.RemoveTablePrefix(key.TableName) == tableName.ToUpperInvariant() &&
                    key.KeyAlias == keyName.ToUpperInvariant()
                )
            );
        }

        /// <summary>
        /// Does nothing when GetKeyId finds no id or GetByKey fails, and throws UdkException when
        /// Remove fails. The cached list is not updated here.
        /// </summary>
        public static void Remove(string tableName, string keyName, ref bool metadataChanges)
        {
            try
            {
                tableName = MetaDataHelper.RemoveTablePrefix(tableName);

                int? keyId = GetKeyId(tableName, keyName);

                if (keyId.HasValue)
                {
                    SAPbobsCOM.UserKeysMD sboUserKey = (SAPbobsCOM.UserKeysMD)Connection.SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserKeys);
                    if (sboUserKey.GetByKey(tableName, keyId.Value))
                    {
                        if (sboUserKey.Remove() != 0)
                        {
                            throw new UdkException("Error removing udk", tableName, keyName, GetLastError.ErrorNumberAndDescription);
                        }
                        metadataChanges = true;
                    }
                }
            }
            finally
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// Negative ids are skipped without error.
        /// </summary>
        public static void Remove(string tableName, int keyId, ref bool metadataChanges)
        {
            try
            {
                tableName = MetaDataHelper.RemoveTablePrefix(tableName);

                if (keyId >= 0)
                {
                    SAPbobsCOM.UserKeysMD sboUserKey = (SAPbobsCOM.UserKeysMD)Connection.SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserKeys);
                    if (sboUserKey.GetByKey(tableName, keyId))
                    {
                        if (sboUserKey.Remove() != 0)
                        {
                            throw new UdkException("Error removing udk", tableName, keyId.ToString(), GetLastError.ErrorNumberAndDescription);
                        }
                        metadataChanges = true;
                    }
                }
            }
            finally
            {
                GC.Collect();
            }
        }

        static int? GetKeyId(string tableName, string keyName)
        {
            lock (new object())
            {
                // Single quotes are doubled so names containing an apostrophe stay inside the SQL
                // string literal; null becomes an empty string. OUKD stores the table with its "@".
                string id = B1Recordset.GetStringValueFromSQL(
                    "SELECT KeyId FROM OUKD WHERE TableName = '@" + (tableName ?? string.Empty).Replace("'", "''") + "' and KeyName = '" + (keyName ?? string.Empty).Replace("'", "''") + "'",
                    QueryParsingOptions.NoParsing
                );

                GC.Collect();

                // Returns null when the query yields no value; a non-numeric value makes
                // Convert.ToInt32 throw.
                return string.IsNullOrEmpty(id) ? (int?)null : Convert.ToInt32(id);
            }
        }

        static System.Collections.Generic.IEnumerable<KeyEntry> GetAllUserDefinedKeys()
        {
            // The first call reads OUKD; later calls reuse the list until ClearCache.
            return _cachedUserDefinedKeys ?? (_cachedUserDefinedKeys = GetAllUserDefinedKeysFromDatabase());
        }

        private static System.Collections.Generic.List<KeyEntry> GetAllUserDefinedKeysFromDatabase()
        {
            var keys = B1Recordset.ObjectGenerator<KeyEntry>.GetRecords();
            // Upper-casing here lets ExistKey and Add match with == after upper-casing their own
            // arguments. A null name in a record would throw at this point.
            foreach (KeyEntry key in keys)
            {
                key.KeyAlias = key.KeyAlias.ToUpperInvariant();
                key.TableName = key.TableName.ToUpperInvariant();
            }

            return keys;
        }

        #endregion

        /// <summary>
        /// The next lookup reloads from the database.
        /// </summary>
        public static void ClearCache()
        {
            _cachedUserDefinedKeys = null;
        }

        #endregion

        #endregion

        #endregion

        protected UserDefinedKeys()
        {
        }

        /// <summary>
        /// One row of OUKD, with only the table name and key name mapped.
        /// </summary>
        [B1Table("OUKD")]
        class KeyEntry : IB1Object
        {
            #region Constructors

            public KeyEntry()
            {
            }

            public KeyEntry(string tableName, string keyAlias)
            {
                TableName = tableName;
                KeyAlias = keyAlias;
            }

            #endregion

            [B1Field("TableName")]
            public string TableName { get; internal set; }

            [B1Field("KeyName")]
            public string KeyAlias { get; internal set; }
        }
    }
}
