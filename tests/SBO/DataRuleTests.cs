/*
 * Checks the rules that the data features rest on, using the shared SQLite company of DataFixture.
 * The constructor reconnects the DI connection for every test, because that connection is global
 * and another test class may have bound a different company. The tests cover default values for
 * blank or missing data, parameter replacement in B1RecordsetCommand, when UDO registration
 * reports a change, and the T-SQL to HANA text translation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SBO.AddonLogic.Control;
using SBO.DI;
using SBO.DI.Metadata;
using Xunit;

namespace Tests.SBO
{
    /// <summary>
    /// The rules the data features rest on: blanks and conversions, parameter escaping, UDO change detection and the
    /// T-SQL to HANA translation.
    /// </summary>
    public class DataRuleTests : IClassFixture<DataFixture>
    {
        public DataRuleTests(DataFixture fixture)
        {
            global::SBO.DI.Connection.Connect(fixture.Company);
        }

        [Fact]
        public void BlanksBecomeEmptyDefaultsAndBlankDatesMinValueOnlyInTheExGetters()
        {
            // 'A2' finds row 'a2' through the case-insensitive Code column.
            var rs = new B1Recordset("SELECT U_Flag, U_Dt, U_Num, U_Amt, U_Tm FROM [@BOY_HDR] WHERE Code = 'A2'");
            // For NULL columns the plain date getter returns the OLE Automation base date, while
            // the Ex getter returns DateTime.MinValue; numbers and times come back as 0.
            Assert.Equal(new object[] { false, new DateTime(1899, 12, 30), DateTime.MinValue, 0, 0.0, 0, 0 }, new object[] { rs.GetValueAsBoolean("U_Flag"),
                rs.GetValueAsDateTime("U_Dt"), rs.GetValueAsDateTimeEx("U_Dt"), rs.GetValueAsInteger("U_Num"), rs.GetValueAsDouble("U_Amt"),
                rs.GetValueAsB1Time("U_Tm").Hours, rs.GetValueAsB1Time("U_Tm").Minutes });
            // The query returns one row, so MoveNext moves past the end, and the string getter
            // returns empty there instead of throwing.
            rs.MoveNext();
            Assert.Equal(string.Empty, rs.GetValueAsString("U_Flag"));

            // WHERE 1 = 0 returns no rows, so each single-value helper returns its default and the
            // array helper returns an empty array.
            const string none = "SELECT U_Dt FROM [@BOY_HDR] WHERE 1 = 0";
            Assert.Equal(string.Empty, B1Recordset.GetStringValueFromSQL(none));
            Assert.Equal(DateTime.MinValue, B1Recordset.GetDateTimeValueFromSQL(none));
            Assert.Equal(0, B1Recordset.GetB1TimeValueFromSql(none).Hours);
            Assert.Empty(B1Recordset.GetArrayAsIntegers(none));
            // A lowercase 'y' counts as true.
            Assert.True(new B1Recordset("SELECT N'y' AS Flag").GetValueAsBoolean("Flag"));
#pragma warning disable 618
            // The obsolete XML recordset is checked against the same blank rules; warning 618 is
            // silenced around it only.
            var xml = new B1XmlRecordset("SELECT U_Dt, U_Num FROM [@BOY_HDR] WHERE Code = 'a2'");
#pragma warning restore 618
            Assert.Equal(new object[] { new DateTime(1899, 12, 30), DateTime.MinValue, 0 },
                new object[] { xml.GetValueAsDateTime("U_Dt"), xml.GetValueAsDateTimeEx("U_Dt"), xml.GetValueAsInteger("U_Num") });
        }

        [Fact]
        public void ParametersBecomeEscapedLiteralsMatchedByWholeName()
        {
            // '@Code' inside quotes stays as it is; @Code and @CodeX are matched by whole name,
            // case-insensitively and with or without the leading @, so "codex" fills @CodeX.
            var command = new B1RecordsetCommand(new StringBuilder(
                "SELECT '@Code' FROM [@BOY_HDR] WHERE Code = @Code AND Name = @CodeX AND U_Num = @n AND U_Amt = @d AND U_Flag = @b AND U_Dt = @none"))
            {
                Parameters = new List<B1RecordsetCommandParameter>
                {
                    new B1RecordsetCommandParameter("@Code", "x' OR '1'='1"), new B1RecordsetCommandParameter("codex", "O'Neil"),
                    new B1RecordsetCommandParameter("n", 5), new B1RecordsetCommandParameter("d", 2.5m),
                    new B1RecordsetCommandParameter("b", true), new B1RecordsetCommandParameter("none", null)
                }
            };
            // Strings become N'...' with each quote doubled, numbers go in unquoted with a dot,
            // true becomes N'Y' and null becomes NULL; for example x' OR '1'='1 turns into N'x''
            // OR ''1''=''1'.
            Assert.Equal("SELECT '@Code' FROM [@BOY_HDR] WHERE Code = N'x'' OR ''1''=''1' AND Name = N'O''Neil' AND U_Num = 5 AND U_Amt = 2.5 " +
                "AND U_Flag = N'Y' AND U_Dt = NULL", command.GetSqlToExecute().ToString());
            // The escaped value is compared as plain text, so it matches no Code.
            Assert.Empty(B1Recordset.ObjectGenerator<DataHeader>.GetRecords(" WHERE [Code] = @code",
                new List<B1RecordsetCommandParameter> { new B1RecordsetCommandParameter("code", "x' OR '1'='1") }));
        }

        [Fact]
        public void UdoIsUpdatedOnlyWhenItsDefinitionChanged()
        {
            // The OUTB row registers the user table that the UDO below is built on.
            DataFixture.Sql("INSERT INTO OUTB VALUES ('BOY_CHG', 'chg', 1)");
            bool changes = false;
            UserDefinedObjects.AddMasterDataUdo("BOY_CHG", "Changes", "BOY_CHG", false, true, false, null, ref changes);
            changes = false;
            // Only the three flags differ from the first call, and this reports no change.
            UserDefinedObjects.AddMasterDataUdo("BOY_CHG", "Changes", "BOY_CHG", true, true, true, null, ref changes);
            Assert.False(changes);

            var lines = new UserDefinedObjectsLines { { "@BOY_CHGL1", null } };
            // Adding a child table counts as a change.
            UserDefinedObjects.AddMasterDataUdo("BOY_CHG", "Changes", "BOY_CHG", false, true, false, null, lines, ref changes);
            Assert.True(changes);
            changes = false;
            // A second child table with a log table also counts as a change.
            lines.Add("BOY_CHGL2", "BOY_CHGL2LOG");
            UserDefinedObjects.AddMasterDataUdo("BOY_CHG", "Changes", "BOY_CHG", false, false, false, null, "BOY_CHGLOG", lines, ref changes);
            Assert.True(changes);

            // The UDO list is cached, so it must be cleared before the stored definition is read
            // back.
            UserDefinedObjects.ClearCache();
            var udo = UserDefinedObjects.GetAllUdos()["BOY_CHG"];
            // Table names are stored without the '@', and a child table with no log table is
            // stored with an empty log name.
            Assert.Equal(new object[] { false, true, "BOY_CHGL1/,BOY_CHGL2/BOY_CHGL2LOG" }, new object[] { udo.CanDelete, udo.CanLog,
                string.Join(",", udo.Lines.OrderBy(x => x.TableName).Select(x => x.TableName + "/" + x.LogName)) });
        }

        [Fact]
        public void TranslatorQuotesIdentifiersInTheirCaseAndKeepsKeywordsLiteralsAndFunctions()
        {
            // Identifiers, bracketed or bare, are quoted in the case they are written; ISNULL, LEN
            // and INT become IFNULL, LENGTH and INTEGER; string literals, the already-quoted
            // "Done", keywords and the trailing comment are left as written.
            Assert.Equal("SELECT \"T0\".\"Format\", COUNT(*) AS \"Cnt\" FROM \"OADF\" \"T0\" JOIN \"@BOY_X\" \"T1\" ON \"T1\".\"U_Fmt\" = \"T0\".\"Code\" " +
                "WHERE \"T1\".\"Code\" != N'[a] b' AND IFNULL(\"T0\".\"Name\", '') <> '' AND LENGTH(\"x\") > 1.5 " +
                "AND CAST(\"Code\" AS INTEGER) IN (1, 2) AND \"Done\" IS NOT NULL GROUP BY \"T0\".\"Format\" ORDER BY \"Cnt\" DESC -- [c] x",
                QueryCacheNoneController.GetHanaFromTsql("SELECT T0.Format, COUNT(*) AS Cnt FROM OADF T0 JOIN [@BOY_X] T1 ON T1.U_Fmt = T0.Code " +
                "WHERE T1.Code != N'[a] b' AND ISNULL(T0.Name, '') <> '' AND LEN(x) > 1.5 " +
                "AND CAST(Code AS INT) IN (1, 2) AND \"Done\" IS NOT NULL GROUP BY T0.Format ORDER BY Cnt DESC -- [c] x"));
        }
    }
}
