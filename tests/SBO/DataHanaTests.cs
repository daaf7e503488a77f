/*
 * Runs the HANA query path on a SQLite company that reports itself as HANA, in each query cache
 * mode. The fixture sets environment variables for the DI database and server type, then starts
 * the add-on through Addon.Start, so B1Recordset translates the T-SQL it receives. After starting,
 * it writes a cache file whose stored translation returns a different value than the T-SQL would,
 * so a result of 2 proves that the file was used. Every test first sets the static cache mode it
 * needs, because the fixture and that mode are shared across the class. Dispose restarts the
 * add-on on an MSSQL database, raises the shutdown event and restores the saved variables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SAPbouiCOM;
using SBO;
using SBO.AddonLogic;
using SBO.AddonLogic.Model;
using SBO.DI;
using Xunit;

namespace Tests.SBO
{
    /// <summary>
    /// Starts the add-on on a fresh SQLite company that reports HANA, with a query cache file left by an earlier run
    /// (T-SQL "SELECT 1 AS V" stored as "SELECT 2"); afterwards starts it once more on MSSQL and shuts it down.
    /// </summary>
    public sealed class DataHanaFixture : IDisposable
    {
        private static readonly string[] Variables = { "XDG_CONFIG_HOME", "SBO_DI_DATABASE", "SBO_DI_SERVER_TYPE" };
        /// <summary>
        /// Saved before anything is changed, in the same order as Variables, so that Dispose can
        /// restore them pairwise; missing variables are saved as null.
        /// </summary>
        private readonly string[] _saved = Variables.Select(Environment.GetEnvironmentVariable).ToArray();
        private readonly string _root = Path.Combine(Path.GetTempPath(), "sbo-data-hana-tests-" + Guid.NewGuid().ToString("N"));

        public DataHanaFixture()
        {
            Directory.CreateDirectory(_root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _root);
            Environment.SetEnvironmentVariable("SBO_DI_DATABASE", Path.Combine(_root, "hana.sqlite"));
            Environment.SetEnvironmentVariable("SBO_DI_SERVER_TYPE", "dst_HANADB");
            // Start reads the two SBO_DI variables set above, which makes this the HANA-reporting
            // connection.
            Assert.True(Addon.Start("data hana tests", new AddonData("Data HANA tests", "DATAHANATESTS", new Version(1, 0))));
            Assert.True(Addon.IsHanaConnection);
            // Written after Start, where the add-on's cached-data folder is known, and before any
            // test reads the file.
            File.WriteAllText(CacheFile, "<QueryCache><Query Version=\"1\"><Tsql>SELECT 1 AS V</Tsql><Hana>SELECT 2 AS \"V\"</Hana></Query></QueryCache>");
        }

        public string CacheFile
        {
            get { return Addon.AddonData.GetUserCachedDataFolder() + "\\QueryCacheHana.xml"; }
        }

        public void Dispose()
        {
            // The cache mode is static, so it is set back to Database before restarting instead of
            // keeping whatever the last test chose.
            B1Recordset.QueryCacheOptionsHana = B1RecordsetHanaQueryCacheOptions.Database;
            Environment.SetEnvironmentVariable("SBO_DI_SERVER_TYPE", null);
            Environment.SetEnvironmentVariable("SBO_DI_DATABASE", Path.Combine(_root, "mssql.sqlite"));
            // A second start on an MSSQL file ends the HANA state, because the server-type
            // variable was just removed.
            Addon.Start("data hana tests", Addon.AddonData);
            global::SBO.UI.Connection.SboApplication.RaiseAppEvent(BoAppEventTypes.aet_ShutDown);
            for (int i = 0; i < Variables.Length; i++)
            {
                // Setting a saved null removes the variable again.
                Environment.SetEnvironmentVariable(Variables[i], _saved[i]);
            }
        }
    }

    /// <summary>
    /// T-SQL through the HANA translator in each cache mode; ISNULL exists only after translation (IFNULL).
    /// </summary>
    public class DataHanaTests : IClassFixture<DataHanaFixture>
    {
        private readonly DataHanaFixture _fixture;

        public DataHanaTests(DataHanaFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void SqlIsTranslatedWithoutStoringInModeNoneAndNoParsingSqlIsSentAsWritten()
        {
            // The alias is unique to this test, so its absence from the cache file shows that this
            // mode stored nothing there.
            const string tsql = "SELECT ISNULL(NULL, 1) AS NoneMode";
            B1Recordset.QueryCacheOptionsHana = B1RecordsetHanaQueryCacheOptions.None;
            // ISNULL only works once translated, so getting 1 shows the translation ran.
            Assert.Equal(1, B1Recordset.GetIntegerValueFromSQL(tsql));
            Assert.Empty(Stored(tsql));
            Assert.True(!File.Exists(_fixture.CacheFile) || !File.ReadAllText(_fixture.CacheFile).Contains("NoneMode"));
            // With parsing on, the error message carries the translated SQL, with the bracketed
            // table name turned into a quoted identifier.
            Assert.Contains("FROM \"@BOY_NONE\"", Assert.Throws<Exception>(() => new B1Recordset("SELECT Code FROM [@BOY_NONE]")).Message);
            // NoParsing sends ISNULL unchanged, and the statement fails.
            Assert.Contains("ISNULL", Assert.Throws<Exception>(() => new B1Recordset(tsql, QueryParsingOptions.NoParsing)).Message);
        }

        [Fact]
        public void FileReusesStoredTranslationsAndAppendsMisses()
        {
            B1Recordset.QueryCacheOptionsHana = B1RecordsetHanaQueryCacheOptions.File;
            // The stored HANA text returns 2, while the T-SQL would return 1, so the answer came
            // from the file.
            Assert.Equal(2, B1Recordset.GetIntegerValueFromSQL("SELECT 1 AS V"));
            Assert.Equal(3, B1Recordset.GetIntegerValueFromSQL("SELECT ISNULL(NULL, 3) AS FileMode"));
            var file = File.ReadAllText(_fixture.CacheFile);
            // A miss is translated, run and appended, and the entry already in the file is kept.
            Assert.Contains("SELECT IFNULL(NULL, 3) AS \"FileMode\"", file);
            Assert.Contains("SELECT 2 AS \"V\"", file);
        }

        [Fact]
        public void DatabaseStoresEachTranslationOnceInTheQueryCacheTable()
        {
            B1Recordset.QueryCacheOptionsHana = B1RecordsetHanaQueryCacheOptions.Database;
            const string tsql = "SELECT ISNULL(NULL, 4) AS DatabaseMode";
            Assert.Equal(4, B1Recordset.GetIntegerValueFromSQL(tsql));
            // The second run reads from the cache table, so only one row exists for this T-SQL.
            Assert.Equal(4, B1Recordset.GetIntegerValueFromSQL(tsql));
            var stored = Stored(tsql).Single();
            Assert.Equal(new object[] { "SELECT IFNULL(NULL, 4) AS \"DatabaseMode\"", 1 }, new object[] { stored.Hana, stored.Version });
        }

        private static List<QueryCache> Stored(string tsql)
        {
            // The filter uses the HANA-quoted column name, and the T-SQL text goes in as a
            // parameter, so its quotes are escaped.
            return B1Recordset.ObjectGenerator<QueryCache>.GetRecords(" WHERE \"U_BOY_TSQL\" = @tsql",
                new List<B1RecordsetCommandParameter> { new B1RecordsetCommandParameter("tsql", tsql) });
        }
    }
}
