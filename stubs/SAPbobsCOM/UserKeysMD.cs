// Stand-in for the SAP Business One DI API (SAPbobsCOM): user-defined keys, stored in OUKD and UKD1 and created as indexes.
using System.Linq;

namespace SAPbobsCOM
{
    /// <summary>
    /// A key of a user table (TableName without "@"; stored with it). Add/Remove return 0 on success, else an error code
    /// with the company's last error set. Add also creates the index when the user table exists.
    /// </summary>
    public class UserKeysMD
    {
        private readonly Company _company;
        private int? _loadedKeyId;

        internal UserKeysMD(Company company)
        {
            _company = company;
            TableName = KeyName = string.Empty;
            Elements = new UserKeysMD_Elements();
        }

        public string TableName { get; set; }
        public string KeyName { get; set; }
        public BoYesNoEnum Unique { get; set; }
        public UserKeysMD_Elements Elements { get; private set; }

        private string StoredTableName
        {
            get { return "@" + (TableName ?? string.Empty).TrimStart('@'); }
        }

        private string IndexName
        {
            get { return Quote(StoredTableName + "_" + KeyName); }
        }

        public bool GetByKey(string TableName, int KeyID)
        {
            this.TableName = TableName;
            var key = _company.Query("SELECT KeyName, UniqueKey FROM OUKD WHERE TableName = @p0 AND KeyId = @p1", StoredTableName, KeyID);
            if (key.RecordCount == 0)
            {
                _company.Fail(-1, "No key " + KeyID + " on the table " + TableName);
                return false;
            }
            KeyName = key.Value(0).ToString();
            Unique = key.Value(1).ToString() == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
            Elements.Lines.Load(_company.Query("SELECT ColAlias FROM UKD1 WHERE TableName = @p0 AND KeyId = @p1 ORDER BY ElementId", StoredTableName, KeyID));
            _loadedKeyId = KeyID;
            return true;
        }

        public int Add()
        {
            var columns = Elements.Lines.Filled.Select(x => x[0]).ToList();
            if (string.IsNullOrEmpty(TableName) || string.IsNullOrEmpty(KeyName) || columns.Count == 0)
            {
                return _company.Fail(-1, "TableName, KeyName and at least one element of the key are required");
            }
            if (_company.Query("SELECT KeyId FROM OUKD WHERE TableName = @p0 AND KeyName = @p1", StoredTableName, KeyName).RecordCount > 0)
            {
                return _company.Fail(-1, "The key " + KeyName + " already exists on the table " + TableName);
            }

            return _company.Write(() =>
            {
                int keyId = (int)_company.Query("SELECT COALESCE(MAX(KeyId) + 1, 0) FROM OUKD WHERE TableName = @p0", StoredTableName).Value(0);
                _company.Query("INSERT INTO OUKD (TableName, KeyId, KeyName, UniqueKey) VALUES (@p0, @p1, @p2, @p3)",
                    StoredTableName, keyId, KeyName, Unique == BoYesNoEnum.tYES ? "Y" : "N");
                for (int i = 0; i < columns.Count; i++)
                {
                    _company.Query("INSERT INTO UKD1 (TableName, KeyId, ElementId, ColAlias) VALUES (@p0, @p1, @p2, @p3)", StoredTableName, keyId, i, columns[i]);
                }
                // When the user table does not exist, the key is still recorded in OUKD and UKD1
                // and only the index is skipped. The DI API instead fails Add for a table that
                // does not exist.
                if (_company.Query("SELECT name FROM sqlite_master WHERE type = 'table' AND name = @p0 COLLATE NOCASE", StoredTableName).RecordCount > 0)
                {
                    _company.Query(string.Format("CREATE {0}INDEX {1} ON {2} ({3})", Unique == BoYesNoEnum.tYES ? "UNIQUE " : string.Empty,
                        IndexName, Quote(StoredTableName), string.Join(", ", columns.Select(x => Quote("U_" + x)).ToArray())));
                }
                _loadedKeyId = keyId;
            });
        }

        public int Remove()
        {
            if (!_loadedKeyId.HasValue)
            {
                return _company.Fail(-1, "Call GetByKey before Remove");
            }
            return _company.Write(() =>
            {
                _company.Query("DELETE FROM OUKD WHERE TableName = @p0 AND KeyId = @p1", StoredTableName, _loadedKeyId.Value);
                _company.Query("DELETE FROM UKD1 WHERE TableName = @p0 AND KeyId = @p1", StoredTableName, _loadedKeyId.Value);
                _company.Query("DROP INDEX IF EXISTS " + IndexName);
                _loadedKeyId = null;
            });
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }

    /// <summary>
    /// The columns of a user key (aliases without "U_").
    /// </summary>
    public class UserKeysMD_Elements
    {
        internal readonly Lines Lines = new Lines(1);

        internal UserKeysMD_Elements()
        {
        }

        public string ColumnAlias
        {
            get { return Lines.Current[0]; }
            set { Lines.Current[0] = value ?? string.Empty; }
        }

        public void Add()
        {
            Lines.Add();
        }
    }
}
