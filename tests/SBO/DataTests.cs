/*
 * Drives the data features through their public entry points on DataFixture's SQLite company,
 * reconnecting the DI connection in each constructor because that connection is global. The tests
 * cover recordset navigation and typed reads, one-value and array helpers, XML export,
 * row-to-object mapping with sub-tables, automatic codes, the Browsers and Lists recordsets, and
 * the obsolete XML recordset. They also cover UDO and UDK metadata, address formatting and
 * splitting, the UI-to-field mapping and connection strings. The fixture is shared within the
 * class, so rows that one test inserts into the company's tables stay there for later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SAPbobsCOM;
using SBO.AddonLogic.Model;
using SBO.Businesslogic;
using SBO.DI;
using SBO.DI.Metadata;
using Xunit;

namespace Tests.SBO
{
    /// <summary>
    /// The data features from their public entries on the SQLite company of the fixture.
    /// </summary>
    public class DataTests : IClassFixture<DataFixture>
    {
        private readonly DataFixture _fixture;

        public DataTests(DataFixture fixture)
        {
            _fixture = fixture;
            global::SBO.DI.Connection.Connect(fixture.Company);
        }

        [Fact]
        public void RecordsetNavigatesReadsTypedValuesAndExports()
        {
            var rs = new B1Recordset("SELECT Code, Name, U_Flag, U_Dt, U_Num, U_Amt, U_Tm FROM [@BOY_HDR] ORDER BY Code");
            // Three header rows and the seven selected columns.
            Assert.Equal(new[] { 3, 7 }, new[] { rs.RecordCount, rs.FieldsCount });
            // Right after the query the recordset stands on its first row with BoF set.
            Assert.True(rs.BoF);
            // Field names are matched case-insensitively.
            Assert.Equal("One", rs.GetValueAsString("name"));
            Assert.True(rs.GetValueAsBoolean("U_Flag"));
            Assert.Equal(new DateTime(2024, 1, 31), rs.GetValueAsDateTime("U_Dt"));
            Assert.Equal(5, rs.GetValueAsInteger("U_Num"));
            Assert.Equal(2.5, rs.GetValueAsDouble("U_Amt"));
            Assert.Equal(2.5m, rs.GetValueAsDecimal("U_Amt"));
            // The stored integer is split as hours and minutes: 930 / 100 = 9 and 930 % 100 = 30.
            Assert.Equal(new[] { 9, 30 }, new[] { rs.GetValueAsB1Time("U_Tm").Hours, rs.GetValueAsB1Time("U_Tm").Minutes });
            rs.MoveNext();
            // Codes sort as text, so the order is "1", "7", "a2", and the second row is '7';
            // fields can be read by position or by name in any case.
            Assert.Equal("7", rs[0].Value);
            Assert.Equal("Seven", rs["NAME"].Value);
            rs.MoveFirst();
            Assert.Equal("1", rs.GetValueAsString("Code"));

            Assert.Equal("Seven", B1Recordset.GetStringValueFromSQL("SELECT Name FROM [@BOY_HDR] WHERE Code = N'7'"));
            Assert.Equal(7, B1Recordset.GetIntegerValueFromSQL("SELECT U_Num FROM [@BOY_HDR] WHERE Code = '7'"));
            Assert.Equal(2.5, B1Recordset.GetDoubleValueFromSQL("SELECT U_Amt FROM [@BOY_HDR] WHERE Code = '1'"));
            // The Ex getter returns the stored midnight timestamp as a date.
            Assert.Equal(new DateTime(2023, 12, 1), B1Recordset.GetDateTimeValueFromSQLEx("SELECT U_Dt FROM [@BOY_HDR] WHERE Code = '7'"));
            Assert.Equal(12, B1Recordset.GetB1TimeValueFromSql("SELECT U_Tm FROM [@BOY_HDR] WHERE Code = '7'").Hours);
            Assert.Equal(new[] { "1", "7", "a2" }, B1Recordset.GetArrayAsStrings("SELECT Code FROM [@BOY_HDR] ORDER BY Code"));
            // The NULL in row 'a2' becomes 0 in the integer and double arrays.
            Assert.Equal(new[] { 5, 7, 0 }, B1Recordset.GetArrayAsIntegers("SELECT U_Num FROM [@BOY_HDR] ORDER BY Code"));
            Assert.Equal(new[] { 2.5, 1, 0 }, B1Recordset.GetArrayAsDoubles("SELECT U_Amt FROM [@BOY_HDR] ORDER BY Code"));

            var one = B1Recordset.DoQuery(new StringBuilder("SELECT Code, U_Dt FROM [@BOY_HDR] WHERE Code = '1'"));
            Assert.Contains("<Alias>U_Dt</Alias>", one.GetAsXml());
            string xml = string.Empty, file = Path.Combine(_fixture.Root, "rs.xml");
            // SaveXml fills the string through ref, and SaveToFile writes the same text, so the
            // two can be compared directly.
            one.SaveXml(ref xml);
            one.SaveToFile(file);
            // Dates appear in the XML as eight digits without separators.
            Assert.Contains("<Value>20240131</Value>", xml);
            Assert.Equal(xml, File.ReadAllText(file));

            var error = Assert.Throws<Exception>(() => new B1Recordset("SELECT Code FROM [@BOY_NONE]"));
            // A failed statement throws a plain Exception whose message contains the SQL as
            // written.
            Assert.Contains("Could not execute SQL: SELECT Code FROM [@BOY_NONE]", error.Message);
        }

        [Fact]
        public void RowsStepsOncePerRow()
        {
            var rs = new B1Recordset("SELECT Code FROM [@BOY_HDR] ORDER BY Code");
            // Rows moves the cursor forward once per row and leaves it at EoF.
            Assert.Equal(new[] { "1", "7", "a2" }, rs.Rows.Select(x => x.GetValueAsString("Code")).ToArray());
            Assert.True(rs.EoF);
            // MoveLast clears EoF, so the cursor can still be moved after Rows has finished.
            rs.MoveLast();
            Assert.Equal("a2", rs.GetValueAsString("Code"));
            Assert.False(rs.EoF);
            rs.MovePrevious();
            Assert.Equal("7", rs.GetValueAsString("Code"));
            // An empty result gives an empty sequence without any row being read.
            Assert.Empty(new B1Recordset("SELECT Code FROM [@BOY_HDR] WHERE 1 = 0").Rows);
        }

        [Fact]
        public void ObjectGeneratorMapsRowsToObjectsWithLines()
        {
            var all = B1Recordset.ObjectGenerator<DataHeader>.GetRecords().OrderBy(x => x.Code).ToList();
            Assert.Equal(new[] { "1", "7", "a2" }, all.Select(x => x.Code));
            var first = all[0];
            // Kind 3 maps to boud_Document, and time 930 gives Minutes 30.
            Assert.Equal(new object[] { "One", true, new DateTime(2024, 1, 31), 5, 2.5m, 30, BoUDOObjType.boud_Document },
                new object[] { first.Name, first.Flag, first.Date, first.Number, first.Amount, first.Time.Minutes, first.Kind });
            Assert.Equal(new[] { "l1", "l2" }, first.Lines.OrderBy(x => x.LineId).Select(x => x.Text));
            // all[1] is header '7', which has no lines, so its list is empty rather than null.
            Assert.Empty(all[1].Lines);
            // Header 'a2' gets the line keyed 'A2' through the case-insensitive join.
            Assert.Equal("la", all[2].Lines.Single().Text);

            // The filter text is appended to the generated SELECT, so it uses the column names and
            // starts with a space.
            Assert.Equal("7", B1Recordset.ObjectGenerator<DataHeader>.GetRecords(" WHERE [U_Num] > 5").Single().Code);
            var byName = B1Recordset.ObjectGenerator<DataHeader>.GetRecords(" WHERE [Name] = @name",
                new List<B1RecordsetCommandParameter> { new B1RecordsetCommandParameter("name", "O'Neil") });
            Assert.Equal("a2", byName.Single().Code);
            Assert.Equal("Seven", B1Recordset.ObjectGenerator<DataHeader>.GetUserTableRecord("7").Name);
            // A Code that is not in the table returns null rather than throwing.
            Assert.Null(B1Recordset.ObjectGenerator<DataHeader>.GetUserTableRecord("nope"));

            var command = new B1RecordsetCommand(new StringBuilder("SELECT Code, LineId, U_Txt FROM [@BOY_LIN] WHERE LineId = @id"))
            {
                Parameters = new List<B1RecordsetCommandParameter> { new B1RecordsetCommandParameter("id", 1) }
            };
            // One LineId of 1 exists in the lines of each of two headers; GetRecordsFromQuery maps
            // whatever rows the command returns.
            Assert.Equal(new[] { "l1", "la" }, B1Recordset.ObjectGenerator<DataLine>.GetRecordsFromQuery(command).Select(x => x.Text).OrderBy(x => x));
        }

        [Fact]
        public void NextAutoCodeFollowsTheHighestNumericCode()
        {
            // The highest numeric Code is 7, so the next is 8; 'a2' is not a number and does not
            // count.
            Assert.Equal(8, B1Recordset.GetNextAutoCode("[@BOY_HDR]"));
            Assert.Equal("00000008", B1Recordset.GetNextAutoCodeWithLeadingZeroes("[@BOY_HDR]"));
            // Codes are padded to eight digits: 89 becomes "00000089".
            Assert.Equal("00000089", B1Recordset.AddZeroesToNextCode(89));
            // Without brackets the table name makes the query fail.
            Assert.Throws<Exception>(() => B1Recordset.GetNextAutoCode("@BOY_HDR"));
#pragma warning disable 618
            DataFixture.Sql("CREATE TABLE [@BOY_NUM] (Code TEXT, Name TEXT); INSERT INTO [@BOY_NUM] VALUES ('1', 'a'), ('2', 'b')");
            // The XML recordset gives the same answer on a fresh table: highest code 2, so the
            // next is "00000003".
            Assert.Equal("00000003", B1XmlRecordset.GetNextAutoCodeWithLeadingZeroes("[@BOY_NUM]"));
#pragma warning restore 618
        }

        [Fact]
        public void ListsAndBrowsersReadWarehousesAndBusinessPartners()
        {
            DataFixture.Sql("INSERT INTO OWHS VALUES ('01', 'Main'), ('02', 'Side')");
            // Card types 'C' and 'S' decide which of these partners count as customers and which
            // as suppliers below.
            DataFixture.Sql("INSERT INTO OCRD (CardCode, CardName, CardType) VALUES ('C9', 'Customer', 'C'), ('S9', 'Supplier', 'S')");
            // The fixture's warehouse table starts empty, so exactly the two inserted rows are
            // counted.
            Assert.Equal(2, B1Recordset.Browsers.Warehouses.RecordCount);
            var suppliers = B1Recordset.Browsers.GetBusinessPartners(BoCardTypes.cSupplier);
            // Only the 'S' partner is returned for suppliers, and its code is in the first field.
            Assert.Equal("S9", suppliers.Fields.Item(0).Value);
            Assert.Equal(new[] { "01=Main", "02=Side" },
                B1Recordset.Lists.Warehouses.Rows.Select(x => x.GetValueAsString("Code") + "=" + x.GetValueAsString("Name")));
            Assert.Equal("Customer", B1Recordset.Lists.Customers.GetValueAsString("Name"));
#pragma warning disable 618
            Assert.Equal("Supplier", B1XmlRecordset.Lists.Suppliers.GetValueAsString("Name"));
#pragma warning restore 618
        }

        [Fact]
        public void XmlRecordsetReadsTypedValuesAndMapsObjects()
        {
#pragma warning disable 618
            var rs = new B1XmlRecordset("SELECT Code, U_Flag, U_Dt, U_Num, U_Amt, U_Tm FROM [@BOY_HDR] ORDER BY Code");
            Assert.Equal(new[] { 3, 6 }, new[] { rs.RecordCount, rs.FieldsCount });
            // The XML recordset follows the same rules: positional access, case-insensitive names
            // and 930 read as 9 hours.
            Assert.Equal(new object[] { "1", true, new DateTime(2024, 1, 31), 5, 2.5, 9 }, new object[] { rs[0].Value, rs.GetValueAsBoolean("u_flag"),
                rs.GetValueAsDateTime("U_Dt"), rs.GetValueAsInteger("U_Num"), rs.GetValueAsDouble("U_Amt"), rs.GetValueAsB1Time("U_Tm").Hours });
            rs.MoveLast();
            Assert.Equal("a2", rs.GetValueAsString("Code"));
            Assert.Equal(new[] { 5, 7, 0 }, B1XmlRecordset.GetArrayAsIntegers("SELECT U_Num FROM [@BOY_HDR] ORDER BY Code"));
            Assert.Equal("Seven", B1XmlRecordset.GetStringValueFromSQL("SELECT Name FROM [@BOY_HDR] WHERE Code = '7'"));
            var header = B1XmlRecordset.ObjectGenerator<DataHeader>.GetUserTableRecord("1");
            // The XML object generator also fills sub-tables: header '1' has two lines.
            Assert.Equal(new object[] { "One", 2.5m, 2 }, new object[] { header.Name, header.Amount, header.Lines.Count });
            // Numbers are stored as text here, one row empty and one with more digits than a
            // double holds exactly.
            DataFixture.Sql("CREATE TABLE [@BOY_TXT] (Code TEXT, U_Num TEXT, U_Amt TEXT); INSERT INTO [@BOY_TXT] VALUES ('1', '', ''), ('2', '1', '12345678901234567.89')");
            var empty = B1XmlRecordset.ObjectGenerator<TextNumbers>.GetUserTableRecord("1");
            // Empty text becomes 0 and 0m.
            Assert.Equal(new object[] { 0, 0m }, new object[] { empty.Number, empty.Amount });
            // 12345678901234567.89 has 19 significant digits, beyond the 15 to 17 a double keeps,
            // so exact equality shows it was parsed straight to decimal.
            Assert.Equal(12345678901234567.89m, B1XmlRecordset.ObjectGenerator<TextNumbers>.GetUserTableRecord("2").Amount);
#pragma warning restore 618
        }

        [Fact]
        public void UserDefinedObjectsAreAddedChangedAndRemoved()
        {
            // BOY_MDT and BOY_DOCT are registered with different OUTB types, which decides the
            // kind of UDO each table can carry.
            DataFixture.Sql("INSERT INTO OUTB VALUES ('BOY_MDT', 'md', 1), ('BOY_DOCT', 'doc', 3)");
            bool changes = false;
            // This definition passes search fields, a log table and one child table with its own
            // log table.
            UserDefinedObjects.AddMasterDataUdo("BOY_MD", "Master data", "@BOY_MDT", false, true, false,
                new UserDefinedObjectsSearchFields { { "Code", "Code" }, { "Name", "Name" } }, "@BOY_MDTLOG",
                new UserDefinedObjectsLines { { "@BOY_MDL", "@BOY_MDLLOG" } }, ref changes);
            Assert.True(changes);
            UserDefinedObjects.AddDocumentUdo("BOY_DOC", "Document", "@BOY_DOCT", true, true, false, false, true, null, ref changes);
            // A document UDO on BOY_MDT is rejected with an exception, unlike the one on BOY_DOCT
            // just above.
            Assert.Throws<Exception>(() => UserDefinedObjects.AddDocumentUdo("BOY_BAD", "Bad", "@BOY_MDT", false, false, false, false, false, null, ref changes));

            UserDefinedObjects.ClearCache();
            // UDO codes are matched case-insensitively.
            Assert.True(UserDefinedObjects.ExistUserObject("boy_md"));
            Assert.Equal(BoUDOObjType.boud_Document, UserDefinedObjects.GetUdoType("BOY_DOC"));
            var master = UserDefinedObjects.GetAllUdos()["BOY_MD"];
            // Spaces in the title become underscores, and the '@' is dropped from table names.
            Assert.Equal(new object[] { "Master_data", true, true, "BOY_MDL/BOY_MDLLOG" }, new object[] { master.Name, master.CanDelete, master.CanLog,
                string.Join(",", master.Lines.Select(x => x.TableName + "/" + x.LogName)) });
            // The search fields are stored in UDO2 in the order they were given.
            Assert.Equal(new[] { "Code", "Name" }, B1Recordset.GetArrayAsStrings("SELECT ColumnAlias FROM UDO2 WHERE Code = 'BOY_MD' ORDER BY ColumnNumber"));

            // A new title, logging removed and a new child table reach the existing UDO.
            UserDefinedObjects.AddMasterDataUdo("BOY_MD", "Master data 2", "@BOY_MDT", false, true, false, null,
                new UserDefinedObjectsLines { { "@BOY_MDL", "@BOY_MDLLOG" }, { "@BOY_MDL2", null } }, ref changes);
            UserDefinedObjects.ClearCache();
            master = UserDefinedObjects.GetAllUdos()["BOY_MD"];
            Assert.Equal(new object[] { "Master_data_2", false, "BOY_MDL/BOY_MDLLOG,BOY_MDL2/" }, new object[] { master.Name, master.CanLog,
                string.Join(",", master.Lines.Select(x => x.TableName + "/" + x.LogName)) });

            UserDefinedObjects.Remove("BOY_DOC", ref changes);
            UserDefinedObjects.ClearCache();
            // Once the UDO is removed and the cache cleared, its type lookup returns null.
            Assert.Null(UserDefinedObjects.GetUdoType("BOY_DOC"));
            Assert.False(UserDefinedObjects.ExistUserObject("BOY_NONE"));
        }

        [Fact]
        public void UserDefinedKeysAreAddedEnforcedAndRemoved()
        {
            bool changes = false;
            // The composite key covers two columns; the table may be named with or without '@'.
            UserDefinedKeys.Add("BOY_K1", "@BOY_HDR", new List<string> { "U_Num", "U_Flag" }, true, ref changes);
            UserDefinedKeys.Add("BOY_K2", "BOY_HDR", "U_Dt", false, ref changes);
            Assert.True(changes);
            UserDefinedKeys.ClearCache();
            Assert.True(UserDefinedKeys.ExistKey("@BOY_HDR", "boy_k1"));
            // Row '1' already holds U_Num 5 and flag 'Y', so this insert breaks the unique key,
            // which shows the key is enforced in the database.
            Assert.Throws<Exception>(() => DataFixture.Sql("INSERT INTO [@BOY_HDR] (Code, U_Num, U_Flag) VALUES ('99', 5, 'Y')"));

            UserDefinedKeys.Remove("@BOY_HDR", "BOY_K1", ref changes);
            // The key ID is read from OUKD so that the overload that removes a key by number can
            // be tested.
            var id = B1Recordset.GetIntegerValueFromSQL("SELECT KeyId FROM OUKD WHERE KeyName = 'BOY_K2'");
            UserDefinedKeys.Remove("BOY_HDR", id, ref changes);
            UserDefinedKeys.ClearCache();
            Assert.False(UserDefinedKeys.ExistKey("BOY_HDR", "BOY_K1") || UserDefinedKeys.ExistKey("BOY_HDR", "BOY_K2"));
            // An empty column list raises UdkException, not a general exception.
            var error = Assert.Throws<UdkException>(() => UserDefinedKeys.Add("BOY_K3", "BOY_HDR", new List<string>(), false, ref changes));
            Assert.DoesNotContain("List", error.Message);
        }

        [Fact]
        public void AddressesAreFormattedAndSplitByTheCountryFormat()
        {
            DataFixture.Sql("INSERT INTO OCRY VALUES ('DK', 'Denmark', 1), ('US', 'USA', 2)");
            // Each format row is linked to a country, which the address functions below look up by
            // country code or through a document's partner.
            DataFixture.Sql("INSERT INTO OADF VALUES (1, 'DK', '$1 $T$N$3 $2$N$6[UD]'), (2, 'US', '$1$N$2, $5[D] $3$N$6[D]')");
            DataFixture.Sql("INSERT INTO OCST VALUES ('NY', 'New York', 'US'), ('CA', 'California', 'US')");
            DataFixture.Sql("INSERT INTO OCRD (CardCode, CardName, CardType, Country, State1) VALUES ('C1', 'A', 'L', 'US', 'NY')");
            DataFixture.Sql("INSERT INTO OINV (DocEntry, CardCode) VALUES (10, 'C1')");
            var bp = (BusinessPartners)_fixture.Company.GetBusinessObject(BoObjectTypes.oBusinessPartners);
            Assert.True(bp.GetByKey("C1"));
            // Partner C1 is in the US, so the US format is used, the state code CA is written as
            // its OCST name and the country as its OCRY name.
            Assert.Equal(string.Join(Environment.NewLine, "Main St", "Fresno, California 93650", "USA"),
                AddressFunctions.GetAddressAsString(bp, new B1Address("Main St", "1", "Fresno", "93650", "", "CA", "", "")));
            Assert.Equal("$1 $T$N$3 $2$N$6[UD]", AddressFunctions.GetFormatByCountry("DK"));
            // An unknown country gives an empty format rather than an exception.
            Assert.Equal(string.Empty, AddressFunctions.GetFormatByCountry("XX"));
            // Invoice 10 points to partner C1, whose country US leads to format 2.
            Assert.Equal("$1$N$2, $5[D] $3$N$6[D]", AddressFunctions.GetFormatByDocument(10, BoObjectTypes.oInvoices));

            // The text is cut into lines, the lines at the separator, and the pieces are assigned
            // by the format's tokens; the long country name is then read from OCRY.
            var split = new AddressFunctions("$1 $T$N$3 $2$N$6", "Vej 12\r\n2100 Kbh\r\nDK", " ");
            Assert.Equal(new[] { "Vej", "12", "2100", "Kbh", "DK", "Denmark" },
                new[] { split.Street, split.StreetNo, split.ZipCode, split.City, split.CountryShort, split.CountryLong });
            // Setting the long name looks up the short code in OCRY, and an unknown code clears
            // the long name.
            split.CountryLong = "USA";
            Assert.Equal("US", split.CountryShort);
            split.CountryShort = "XX";
            Assert.Equal(string.Empty, split.CountryLong);
        }

        [Fact]
        public void UiItemsMapToTheirDatabaseFields()
        {
            var field = UiItemToDatabaseFieldMapper.GetDatabaseFieldInformationFromUi("139", "4");
            Assert.Equal("ORDR.CardCode", field.TableName + "." + field.FieldName);
            Assert.Equal("OCRD", global::SBO.Businesslogic.ID.Table.GetFromFormType("134"));
            // An unknown item, or an unknown form type, gives null rather than an exception.
            Assert.Null(UiItemToDatabaseFieldMapper.GetDatabaseFieldInformationFromUi("139", "999"));
            Assert.Null(UiItemToDatabaseFieldMapper.GetDatabaseFieldInformationFromUi("4711", "4"));
        }

        [Fact]
        public void ConnectionStringsForMssqlAndHana()
        {
            // The MSSQL string names the server, the database and the credentials in this order,
            // each ending with a semicolon.
            Assert.Equal("Data Source=srv;Initial Catalog=DEMO;User Id=sa;Password=pw;",
                new DatabaseInformation("sa", "pw", "srv", "DEMO", BoDataServerTypes.dst_MSSQL2016).GetConnectionString());
            // IntPtr.Size is 8 in a 64-bit process, which selects the driver name without the 32
            // suffix; the database name goes into CS in double quotes.
            Assert.Equal((IntPtr.Size == 8 ? "DRIVER={B1CRHPROXY}" : "DRIVER={B1CRHPROXY32}") + ";UID=SYSTEM;PWD=pw;SERVERNODE=hana:30015;CS=\"DEMO\"",
                new DatabaseInformation("SYSTEM", "pw", "hana:30015", "DEMO", BoDataServerTypes.dst_HANADB).GetConnectionString());
        }
    }
}
