/*
 * Sets up a shared SQLite company for one test class through IClassFixture, and defines the
 * classes that map its user tables. The constructor makes a temp root, points XDG_CONFIG_HOME at
 * it, connects a Company whose CompanyDB is a SQLite file with an MSSQL server type, and registers
 * that company as the DI connection. It then creates a header table and a lines table and fills
 * them with rows whose blanks, cases and quotes the tests rely on. Sql sends raw statements
 * through B1Recordset without parsing. DataHeader, TextNumbers and DataLine map rows to objects
 * through their table, field and sub-table attributes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SAPbobsCOM;
using SBO;
using SBO.AddonLogic;
using SBO.DI;
using Xunit;

namespace Tests.SBO
{
    /// <summary>
    /// A fresh SQLite company (MSSQL server type) per test class, connected as the add-on's DI company, with a user
    /// table of headers and one of lines; the user folder is a temp folder.
    /// </summary>
    public sealed class DataFixture : IDisposable
    {
        /// <summary>
        /// Read at construction so that Dispose can put back whatever value was there before,
        /// including none.
        /// </summary>
        private readonly string _oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public DataFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "sbo-data-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            Company = new Company { CompanyDB = Path.Combine(Root, "company.sqlite"), DbServerType = BoDataServerTypes.dst_MSSQL2016 };
            // Connect returns 0 on success in the DI API, so any other code fails the fixture at
            // once.
            Assert.Equal(0, Company.Connect());
            // global:: is needed because inside Tests.SBO the name SBO resolves to Tests.SBO.
            global::SBO.DI.Connection.Connect(Company);
            // The MSSQL server type keeps the HANA translation out of every test that uses this
            // fixture.
            Assert.False(Addon.IsHanaConnection);
            // COLLATE NOCASE on Code makes 'A2' match 'a2', both in WHERE clauses and in the
            // header-to-lines join.
            Sql("CREATE TABLE [@BOY_HDR] (Code TEXT COLLATE NOCASE, Name TEXT COLLATE NOCASE, U_Flag TEXT, U_Dt datetime, U_Num int, " +
                "U_Amt numeric, U_Tm int, U_Kind int)");
            Sql("CREATE TABLE [@BOY_LIN] (Code TEXT COLLATE NOCASE, LineId int, U_Txt TEXT)");
            // Row 'a2' holds NULL in every typed column for the blank tests, its name carries an
            // escaped quote, and row '7' has a lowercase 'y' flag.
            Sql("INSERT INTO [@BOY_HDR] VALUES ('1', 'One', 'Y', '2024-01-31', 5, 2.5, 930, 3), " +
                "('a2', 'O''Neil', NULL, NULL, NULL, NULL, NULL, 1), ('7', 'Seven', 'y', '2023-12-01 00:00:00', 7, 1, 1200, 1)");
            // The line keyed 'A2' differs in case from its header 'a2', so it reaches that header
            // only through the case-insensitive column.
            Sql("INSERT INTO [@BOY_LIN] VALUES ('1', 1, 'l1'), ('1', 2, 'l2'), ('A2', 1, 'la')");
        }

        public string Root { get; private set; }

        public Company Company { get; private set; }

        public static void Sql(string sql)
        {
            // The constructor runs the statement; the recordset is dropped because only the side
            // effect matters.
            new B1Recordset(sql, QueryParsingOptions.NoParsing);
        }

        public void Dispose()
        {
            // Only the environment variable is restored; the temp folder and its SQLite file
            // remain.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfig);
        }
    }

    [B1Table("@BOY_HDR")]
    public class DataHeader : IB1Object
    {
        [B1Field("Code")] public string Code { get; set; }
        [B1Field("Name")] public string Name { get; set; }
        /// <summary>
        /// Read from the text column, where 'Y' and 'y' both come out true in the tests.
        /// </summary>
        [B1Field("U_Flag")] public bool Flag { get; set; }
        [B1Field("U_Dt")] public DateTime Date { get; set; }
        [B1Field("U_Num")] public int Number { get; set; }
        [B1Field("U_Amt")] public decimal Amount { get; set; }
        /// <summary>
        /// Filled from an integer column: 930 gives 9 hours and 30 minutes.
        /// </summary>
        [B1Field("U_Tm")] public B1Time Time { get; set; }
        [B1Field("U_Kind")] public BoUDOObjType Kind { get; set; }
        [B1SubTable("@BOY_LIN", "Code", "Code")] public List<DataLine> Lines { get; set; }
    }

    /// <summary>
    /// Numbers kept in text columns, which may be empty.
    /// </summary>
    [B1Table("@BOY_TXT")]
    public class TextNumbers : IB1Object
    {
        [B1Field("Code")] public string Code { get; set; }
        [B1Field("U_Num")] public int Number { get; set; }
        /// <summary>
        /// The table behind this class is created by the XML recordset test, not by the fixture.
        /// </summary>
        [B1Field("U_Amt")] public decimal Amount { get; set; }
    }

    [B1Table("@BOY_LIN")]
    public class DataLine : IB1Object
    {
        [B1Field("Code")] public string Code { get; set; }
        [B1Field("LineId")] public int LineId { get; set; }
        [B1Field("U_Txt")] public string Text { get; set; }
    }
}
