/*
 * Tests the add-on's error handling end to end through its forms, the message box, the status bar
 * and the event log. The log is read back through the RendaTo EventLogController. Each test drives
 * a user action or a fixture restart, then checks which prompt text was shown, whether a detailed
 * error form opened, and what was logged. The class shares one ErrorFixture across tests. Each
 * test instance records the forms open at creation, and Dispose resets the static ErrorTestForm
 * switches, the help override and the queued message box answer. It then closes every form opened
 * since, so the next test starts from the same UI state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using RendaTo.Control;
using SAPbouiCOM;
using SBO.AddonLogic.Control;
using SBO.AddonLogic.Model;
using SBO.AddonLogic.View;
using SBO.Logging;
using SBO.UI;
using Xunit;
using Addon = SBO.AddonLogic.Addon;

namespace Tests.SBO
{
    /// <summary>
    /// The error, log, help and view features and the known-error rules, as a user meets them on the stand-ins; the log is read back by RendaTo.
    /// </summary>
    public class ErrorTests : IClassFixture<ErrorFixture>, IDisposable
    {
        /// <summary>
        /// Form type of the detailed error form; an empty ErrorForms() result means the error was
        /// handled without showing details.
        /// </summary>
        private const string ErrorFormType = "BOY_SBO_INTERROR";
        private readonly ErrorFixture _fixture;
        /// <summary>
        /// xUnit builds a new instance per test, so this initializer runs before each test and
        /// captures only the forms that test did not open.
        /// </summary>
        private readonly string[] _openBefore = B1Form.GetOpenFormsUIDs();

        public ErrorTests(ErrorFixture fixture)
        {
            _fixture = fixture;
        }

        private static Application App { get { return Connection.SboApplication; } }

        public void Dispose()
        {
            // These ErrorTestForm members are static, so without this reset a throw, help topic or
            // veto would carry over into the next test sharing the fixture.
            ErrorTestForm.ToThrow = null;
            ErrorTestForm.HelpTopic = null;
            ErrorTestForm.VetoHelp = false;
            _fixture.Module.OverwrittenHelpFileName = null;
            App.NextMessageBoxAnswer = null;
            // Forms are compared by UniqueID; forms already open before the test stay open.
            foreach (var form in B1Form.GetOpenForms().Where(x => !_openBefore.Contains(x.UniqueID)))
                form.Close();
        }

        /// <summary>The user presses Go on a module form that throws; the answer is given to the next message box.</summary>
        private static void RaiseThroughForm(Exception ex, int? answer = null)
        {
            // The answer is queued before the click because the message box appears while the GO
            // click is handled. A fresh ErrorTestForm is opened on each call. From the tests,
            // answer 1 accepts the known-error fix and 2 declines it.
            ErrorTestForm.ToThrow = ex;
            App.NextMessageBoxAnswer = answer;
            App.Forms.Item(new ErrorTestForm().UniqueID).Items.Item("GO").Click();
        }

        private static B1Form[] ErrorForms()
        {
            return B1Form.GetFormsOfType(ErrorFormType);
        }

        private List<global::RendaTo.Model.Event> LogEntries()
        {
            var controller = new EventLogController();
            // Picks the log named "Current" from the user folder; archived logs carry a
            // timestamped name instead. Entries come back in file order, so Last() is the newest.
            return controller.GetEventlog(controller.GetEventlogs(_fixture.UserFolder).First(x => x.Name == "Current").Path);
        }

        private string LastLogMessage()
        {
            return LogEntries().Last().Message;
        }

        [Fact]
        public void KnownErrorPromptYesRunsTheFixAndNoOrUnknownOpensTheDetailedError()
        {
            // A cached XML file is planted so that running the fix can be observed as its
            // deletion.
            var cached = Path.Combine(_fixture.Data.GetUserCachedDataFolder(), "STALE_3.xml");
            File.WriteAllText(cached, "<Application/>");
            // Answer 1 accepts the known-error fix. The cached file is removed, a success box
            // follows, and no detailed form opens.
            RaiseThroughForm(new InvalidOperationException("Could not find Item with UID 'X9'"), 1);
            Assert.False(File.Exists(cached));
            Assert.StartsWith("Error fix was successfull.", App.LastMessageBoxText);
            Assert.Empty(ErrorForms());

            // Answer 2 declines the fix. The cached-data prompt was the last box shown, and the
            // detailed form opens with the raw exception message in U03.
            RaiseThroughForm(new InvalidOperationException("Could not find Item with UID 'X9'"), 2);
            Assert.StartsWith("Error add-on has encountered a problem with it's cached data.", App.LastMessageBoxText);
            var detail = ErrorForms().Single();
            Assert.Equal("Could not find Item with UID 'X9'", detail.UserDatasources["U03"].ValueAsString);
            detail.Close();

            // An unmatched exception needs no answer and goes straight to the detailed form. U01
            // holds the add-on id and versions, U02 the exception text starting with its type
            // name, and S06 the connection status line.
            RaiseThroughForm(new DivideByZeroException("Unexpected"));
            detail = ErrorForms().Single();
            Assert.Equal("Error from SAP Business One Addon - Error add-on", detail.Title);
            Assert.Equal("Unexpected", detail.UserDatasources["U03"].ValueAsString);
            Assert.StartsWith("Error add-on [ID: BOY_ERRTEST (", detail.UserDatasources["U01"].ValueAsString);
            Assert.Contains("[Add-On Version: 2.0.1] [SAP Version: ", detail.UserDatasources["U01"].ValueAsString);
            Assert.StartsWith("System.DivideByZeroException: Unexpected", detail.UserDatasources["U02"].ValueAsString);
            Assert.Contains("| UI: OK | DI: OK [dst_MSSQL2016] |", detail.StaticTexts["S06"].Caption);
        }

        [Fact]
        public void SqlErrorFormShowsTheSqlAndTheDatabaseError()
        {
            // Passing only the SQL shows the default caption; the BOY_5 click closes the form.
            SqlErrorForm.OpenForm("SELECT * FROM NOPE");
            var form = B1Form.GetFirstFormOfType(SqlErrorForm.FormType);
            Assert.Equal("Error executing SQL", form.StaticTexts["BOY_1"].Caption);
            Assert.Equal("SELECT * FROM NOPE", form.UserDatasources["BOY_4"].ValueAsString);
            App.Forms.Item(form.UniqueID).Items.Item("BOY_5").Click();
            Assert.False(B1Form.IsAnyFormOfTypeOpen(SqlErrorForm.FormType));

            // This overload takes the caption, the SQL and an inner exception. The inner message
            // is shown in BOY_7, and the SQL is also logged with a "SQL Failed: " prefix.
            SqlErrorForm.OpenForm(new SqlErrorException("Query failed", "SELECT 1/", new COMException("near \"/\": syntax error")));
            form = B1Form.GetFirstFormOfType(SqlErrorForm.FormType);
            Assert.Equal("Query failed", form.StaticTexts["BOY_1"].Caption);
            Assert.Equal("SELECT 1/", form.UserDatasources["BOY_4"].ValueAsString);
            Assert.Equal("near \"/\": syntax error", form.UserDatasources["BOY_7"].ValueAsString);
            Assert.StartsWith("SQL Failed: SELECT 1/", LastLogMessage());
        }

        [Fact]
        public void RendaToShowsTheLoggedErrorsAndWarnings()
        {
            // Three entries are written in order: an information entry, an error raised through
            // the form, then a warning.
            Log.WriteDefaultLogEntry("Started");
            RaiseThroughForm(new DivideByZeroException("Broken total"));
            Log.WriteDefaultLogEntry("Disk almost full", LogEntryType.Warning);

            var controller = new EventLogController();
            // The entries are filtered by type, ordered newest first, and the two latest are kept.
            // The warning, written last, comes before the error.
            var latest = controller.IncludeEntryBasedOnType(LogEntries(), true, false, true).OrderByDescending(x => x.Date).Take(2).ToList();
            Assert.Equal(new[] { "Warning", "Error" }, latest.Select(x => x.Type));
            Assert.Equal("Disk almost full", latest[0].Message);
            Assert.StartsWith("System.DivideByZeroException: Broken total", latest[1].Message);
            // A date of today is rendered as "Today" with the entry's time in brackets.
            Assert.Equal("Today (" + latest[0].Time + ")", new OverviewController().NumberOfDaysAgo(latest[0].Date, latest[0].Time));
        }

        [Fact]
        public void Log_XmlIsRendaTosFormatAndAnUnreadableLogIsKeptAsArchive()
        {
            // Path of the live log file under the user folder.
            var file = Path.Combine(_fixture.UserFolder, "Eventlogs", "Eventlog.xml");
            Log.WriteDefaultLogEntry("first");
            // Overwriting the log with truncated XML makes the next write unable to parse it. The
            // writer keeps the broken file as an archive named Eventlog-, then 8, 6 and 3 digits,
            // and starts a new Current log.
            File.WriteAllText(file, "<Events><Event");
            Log.WriteDefaultLogEntry("a <b> & \"c\"", LogEntryType.Error);

            var logs = new EventLogController().GetEventlogs(_fixture.UserFolder);
            Assert.Equal("Current", logs[0].Name);
            Assert.Matches(@"^Eventlog-\d{8}-\d{6}-\d{3}$", logs[1].Name);
            // Single(): the new Current log holds only the error entry, because "first" went into
            // the archive.
            var entry = LogEntries().Single();
            // XML special characters in a message round-trip unchanged.
            Assert.Equal("a <b> & \"c\"", entry.Message);
            Assert.Equal("Error", entry.Type);
            Assert.Equal("Error add-on", entry.Source);
            Assert.Equal(Addon.CurrentUsername, entry.User);
            Assert.Equal(Addon.CurrentDatabaseName, entry.Database);
            Assert.True((DateTime.Now - entry.Date).TotalMinutes < 1);
            Assert.Equal(entry.Date.ToString("HH:mm:ss"), entry.Time);
            // The root element carries the fixture's add-on id as LogName.
            Assert.Contains("<Events LogName=\"" + ErrorFixture.Id + "\">", File.ReadAllText(file));
        }

        [Fact]
        public void HelpMenuAndHelpPopupOpenTheModuleHelpAtTheFormsTopic()
        {
            var parent = new ErrorTestForm();
            ErrorTestForm.HelpTopic = "orders";
            // Expected help file: DocumentationFolder\<id>.chm under the install folder.
            var helpFile = Path.Combine(_fixture.Root, "install") + "\\DocumentationFolder\\" + ErrorFixture.Id + ".chm";
            parent.Top = 200;
            // The NOHLP item opens no help popup.
            App.Forms.Item(parent.UniqueID).Items.Item("NOHLP").Click();
            Assert.Null(B1Form.GetFirstFormOfType(HelpButtonForm.FormType));
            // The HLP item opens a popup with the topic's caption and text.
            App.Forms.Item(parent.UniqueID).Items.Item("HLP").Click();
            var popup = B1Form.GetFirstFormOfType(HelpButtonForm.FormType);
            Assert.Equal("Totals", popup.StaticTexts["BOY_1"].Caption);
            Assert.Equal("The sum of all lines.", popup.UserDatasources["BOY_3"].ValueAsString);
            // Right of the item (client left 100 + width 20, frame 16), a third of 300 above its top (client top 40, frame 38).
            Assert.Equal(new[] { parent.Left + 136, 200 + 78 - 100, 300 }, new[] { popup.Left, popup.Top, popup.Height });

            // BOY_4 tries to open the popup's link. The attempt fails here, and the failure is
            // logged with "Could not open", the target and a colon.
            App.Forms.Item(popup.UniqueID).Items.Item("BOY_4").Click();
            Assert.StartsWith("Could not open http://help.example/totals:", LastLogMessage());
            App.Forms.Item(popup.UniqueID).Items.Item("BOY_7").Click();
            Assert.False(B1Form.IsFormOpen(popup.UniqueID, false));
            Assert.Equal(parent.UniqueID, App.Forms.ActiveForm.UniqueID);
            Assert.StartsWith("Could not open ms-its:" + helpFile + "::/orders.htm:", LastLogMessage());
        }

        [Fact]
        public void HelpController_OverwrittenHelpFileAndVeto()
        {
            new ErrorTestForm();
            // An overwritten help file name replaces the .chm, and the topic is appended after
            // '#'.
            _fixture.Module.OverwrittenHelpFileName = "http://help.example/manual";
            ErrorTestForm.HelpTopic = "intro";
            // The menu activation with the test form active ends in a logged open attempt at the
            // overridden target.
            App.ActivateMenuItem("275");
            Assert.StartsWith("Could not open http://help.example/manual#intro:", LastLogMessage());

            var count = LogEntries().Count;
            // With the veto set, nothing is opened or logged, so the entry count stays the same.
            ErrorTestForm.VetoHelp = true;
            App.ActivateMenuItem("275");
            Assert.Equal(count, LogEntries().Count);
        }

        [Fact]
        public void WebBrowserFormHostsTheBrowserForEachContentType()
        {
            // Every ContentType value is tried. Url gets an address and the others an HTML
            // snippet. The title is the type name, so Single() finds each form.
            foreach (ContentType type in Enum.GetValues(typeof(ContentType)))
            {
                WebBrowserForm.OpenForm(type == ContentType.Url ? "http://site.example/" : "<p>Hi</p>", type, type.ToString(), 400, 300,
                    BoFormBorderStyle.fbs_Sizable, DefaultWindowPosition.Centered, BoFormStateEnum.fs_Restore, true);
                var form = B1Form.GetFormsOfType(WebBrowserForm.FormType).Single(x => x.Title == type.ToString());
                // The B1 form is backed by a WinForms host whose first control is a WebBrowser
                // with script errors suppressed.
                var host = DotNetForm.GetFormsByUniqueId(form.UniqueID);
                Assert.True(((System.Windows.Forms.WebBrowser)host.Controls[0]).ScriptErrorsSuppressed);
                Assert.Equal(new[] { 400, 300 }, new[] { form.Width, form.Height });
                // Closing the B1 form also removes the host from the lookup and disposes it.
                App.Forms.Item(form.UniqueID).Close();
                Assert.Null(DotNetForm.GetFormsByUniqueId(form.UniqueID));
                Assert.True(host.IsDisposed);
            }

            // The embedded video form opens at a fixed 655 by 519 size.
            WebBrowserForm.OpenFormEmbeddedYouTube("http://video.example/v/abc");
            var video = B1Form.GetFirstFormOfType(WebBrowserForm.FormType);
            Assert.Equal(new[] { 655, 519 }, new[] { video.Width, video.Height });
            Assert.NotNull(DotNetForm.GetFormsByUniqueId(video.UniqueID));
        }

        /// <summary>
        /// Rewrites the employee's row through a DI recordset, deleting it and then inserting user,
        /// password and role, and opens the dialog. The default parent UID belongs to no form these
        /// tests open.
        /// </summary>
        private B1Form OpenRemoteAccess(int employeeId, string user, string pass, int role, string parentUniqueId = "closed-parent")
        {
            var recordset = (SAPbobsCOM.Recordset)_fixture.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            recordset.DoQuery("DELETE FROM OHEM WHERE empID = " + employeeId);
            recordset.DoQuery(string.Format("INSERT INTO OHEM (empID, U_BOY_RA_USER, U_BOY_RA_PASS, U_BOY_RA_ROLE) VALUES ({0}, '{1}', '{2}', {3})", employeeId, user, pass, role));
            EmployeeRemoteAccessForm.OpenForm(employeeId, parentUniqueId);
            return B1Form.GetFirstFormOfType(EmployeeRemoteAccessForm.FormType);
        }

        [Fact]
        public void RemoteAccessDialogLoadsAndSavesTheEmployeesAccess()
        {
            // The dialog reloads its parent after saving, so the test adds the items it needs to
            // the opened system form: edit "33" and buttons "1" and "2".
            var employee = App.UserOpensSystemForm("60100");
            ((EditText)employee.Items.Add("33", BoFormItemTypes.it_EDIT).Specific).Value = "";
            employee.Items.Add("1", BoFormItemTypes.it_BUTTON);
            employee.Items.Add("2", BoFormItemTypes.it_BUTTON);
            var form = OpenRemoteAccess(7, "jdoe", "secret", 1, employee.UniqueID);
            Assert.Equal("jdoe", form.EditTexts["BOY_E1"].Value);
            // The password box shows a fixed placeholder instead of the stored password, and the
            // combo holds the role as a number.
            Assert.Equal("DUMMY_%#¤%1", form.EditTexts["BOY_E2"].Value);
            Assert.Equal("1", form.ComboBoxes["BOY_CB1"].InnerComboBox.Value);

            App.UserTypes(form.UniqueID, "BOY_E1", "jsmith");
            App.UserTypes(form.UniqueID, "BOY_CB1", "0");
            // Saves a changed user and role while the password placeholder is left untouched.
            App.Forms.Item(form.UniqueID).Items.Item("1").Click();
            Assert.Equal("Remote access saved", App.StatusBar.LastText);
            Assert.False(B1Form.IsAnyFormOfTypeOpen(EmployeeRemoteAccessForm.FormType));
            // The employee form is reloaded: the employee is searched in find mode, and the form stays open.
            Assert.Equal(new object[] { true, BoFormMode.fm_FIND_MODE, "7" },
                new object[] { B1Form.IsFormOpen(employee.UniqueID, false), employee.Mode, ((EditText)employee.Items.Item("33").Specific).Value });
            var saved = EmployeeRemoteAccessController.GetEmployeeData(7);
            // The stored password is kept because the placeholder was not edited, and role 0 reads
            // back as User.
            Assert.Equal(new[] { "jsmith", "secret", "User" }, new[] { saved.User, saved.Pass, saved.Role.ToString() });

            // With a parent that is not open, saving still stores the newly typed password.
            form = OpenRemoteAccess(8, "ann", "old", 0);
            App.UserTypes(form.UniqueID, "BOY_E2", "new");
            App.Forms.Item(form.UniqueID).Items.Item("1").Click();
            Assert.Equal("new", EmployeeRemoteAccessController.GetEmployeeData(8).Pass);
        }

        [Fact]
        public void RemoteAccess_RefusesAnEmptyUserOrPassword()
        {
            // First the user is emptied, then the password. In each case the status bar names the
            // field, the dialog stays open and the stored row is unchanged.
            foreach (var field in new[] { "BOY_E1", "BOY_E2" })
            {
                var form = OpenRemoteAccess(9, "max", "pw", 1);
                App.UserTypes(form.UniqueID, field, "");
                App.Forms.Item(form.UniqueID).Items.Item("1").Click();
                Assert.Equal(field == "BOY_E1" ? "User can't be empty" : "Password can't be empty", App.StatusBar.LastText);
                Assert.True(B1Form.IsFormOpen(form.UniqueID, false));
                Assert.Equal("max", EmployeeRemoteAccessController.GetEmployeeData(9).User);
                form.Close();
            }

            // The controller itself also rejects an empty user or password with ArgumentException.
            Assert.Throws<ArgumentException>(() => EmployeeRemoteAccessController.UpdateEmployeeData(9, new EmployeeRemoteAccess("", "pw", 0)));
            Assert.Throws<ArgumentException>(() => EmployeeRemoteAccessController.UpdateEmployeeData(9, new EmployeeRemoteAccess("max", "", 0)));
        }

        [Fact]
        public void FormSpyComparerMarksTheDifferentUserDataSources()
        {
            // Two forms share U_SAME with equal values, and each has one source the other lacks.
            var forms = new[] { "x", "y" }.Select(v =>
            {
                var form = new B1Form("Spy " + v, "BOY_SPY", BoFormBorderStyle.fbs_Sizable, 200, 100, false);
                form.UserDatasources.Add("U_SAME", BoDataType.dt_SHORT_TEXT, 10).ValueAsString = "same";
                form.UserDatasources.Add("U_" + v.ToUpper(), BoDataType.dt_SHORT_TEXT, 10).ValueAsString = v;
                return form;
            }).ToArray();

            var comparer = new FormSpyUserdatasourceComparerForm("Left", "Right", FormSpyForm.CompareUserDatasources(forms[0], forms[1]));
            var grid = (Grid)App.Forms.Item(comparer.UniqueID).Items.Item("BOY_G1").Specific;
            var rows = Enumerable.Range(0, grid.DataTable.Rows.Count).Select(r => string.Join("|",
                new[] { "BOY_DT1E", "BOY_DT1A", "BOY_DT1C", "BOY_DT1D" }.Select(c => grid.DataTable.GetValue(c, r)))).ToArray();
            // Each row holds the status, the source name, the left value and the right value; a
            // source missing on one side shows an empty value there.
            Assert.Equal(new[] { "Same|U_SAME|same|same", "Different|U_X|x|", "Different|U_Y||y" }, rows);
            // Font color is read by 1-based row: 0 for the equal row and 0xFF for both differing
            // rows.
            Assert.Equal(new[] { 0, 0xFF, 0xFF }, new[] { 1, 2, 3 }.Select(r => grid.CommonSetting.GetRowFontColor(r)));
            // The value column titles are the captions passed to the constructor.
            Assert.Equal(new[] { "Left", "Right" }, new[] { "BOY_DT1C", "BOY_DT1D" }.Select(c => grid.Columns.Item(c).TitleObject.Caption));
        }

        [Fact]
        public void Matcher_SpecificTypeInitializerEntriesBeatTheGeneralOne()
        {
            // A type-initializer error whose inner exception is FileNotFoundException or
            // COMException matches a specific entry. Its message names that inner type, and no
            // detailed form opens.
            _fixture.Restart(new TypeInitializationException("SBO.DI.Connection", new FileNotFoundException("SAPbobsCOM.dll")));
            Assert.Contains("(FileNotFoundException)", App.LastMessageBoxText);
            _fixture.Restart(new TypeInitializationException("SBO.DI.Connection", new COMException("Class not registered")));
            Assert.Contains("(COM Exception)", App.LastMessageBoxText);
            Assert.Empty(ErrorForms());
            // Any other inner exception falls back to the general entry, which offers an automatic
            // fix. Answer 2 declines it, so the detailed form opens.
            App.NextMessageBoxAnswer = 2;
            _fixture.Restart(new TypeInitializationException("SBO.DI.Connection", new OutOfMemoryException()));
            Assert.Contains("threw an exception). Would you like the add-on to automatically fix this issue?", App.LastMessageBoxText);
            Assert.Single(ErrorForms());

            // The same error on a client with Dutch language settings.
            App.NextMessageBoxAnswer = 1;
            // A localized message without the exception type still matches. Answer 1 accepts, and
            // the box advises reinstalling the DI-API.
            _fixture.Restart(new InvalidOperationException("De type-initialisatiefunctie voor SBO.DI.Connection heeft een uitzondering veroorzaakt."));
            Assert.Contains("reinstall the DI-API", App.LastMessageBoxText);
        }

        [Fact]
        public void Matcher_StartupEntriesReactOnlyToErrorsOfTheStart()
        {
            // During a restart, a startup-only entry turns this error into status bar text made of
            // the entry's text and the message, with no form.
            _fixture.Restart(new InvalidOperationException("Menu – Already exists [66000-68]"));
            Assert.Equal("Menu – Already exists: Menu – Already exists [66000-68]", App.StatusBar.LastText);
            Assert.Empty(ErrorForms());

            // The same error raised after startup does not match that entry, so the detailed form
            // opens.
            Addon.ShowError(new InvalidOperationException("Menu – Already exists [66000-68]"));
            Assert.Single(ErrorForms());

            // The error form of an unknown startup error opens during the start: it is no dead form of an earlier run.
            ErrorForms().Single().Close();
            // An unmatched startup error opens a detailed form whose title lacks the dead-form
            // marker.
            _fixture.Restart(new DivideByZeroException("Setup"));
            Assert.DoesNotContain("[DEAD FORM INSTANCE]", ErrorForms().Single().Title);
        }

        [Fact]
        public void ResetXmlForAllUsers_DeletesTheUsersCachedXmlAtTheNextStartOnce()
        {
            var cached = Path.Combine(_fixture.Data.GetUserCachedDataFolder(), "OLD_3.xml");
            Directory.CreateDirectory(Path.Combine(_fixture.Root, "install"));
            // A timestamp in the install folder that the user's cache folder does not yet hold
            // triggers the reset at the next start.
            File.WriteAllText(Path.Combine(_fixture.Root, "install", "Timestamp.ini"), "20261214_101010");
            File.WriteAllText(cached, "<Application/>");
            _fixture.Restart();
            // The restart deleted the cached XML and copied the timestamp into the user's cache
            // folder.
            Assert.False(File.Exists(cached));
            Assert.Equal("20261214_101010", File.ReadAllText(Path.Combine(_fixture.Data.GetUserCachedDataFolder(), "Timestamp.ini")));

            File.WriteAllText(cached, "<Application/>");
            // With the same timestamp already copied, a second restart leaves the cache alone, so
            // the reset runs once per timestamp value.
            _fixture.Restart();
            Assert.True(File.Exists(cached));
            // Removing the install timestamp keeps later restarts in the shared fixture from
            // resetting.
            File.Delete(Path.Combine(_fixture.Root, "install", "Timestamp.ini"));
        }

        [Fact]
        public void Matcher_MsSqlEntryIsSkippedOnHanaAndFillsInTheMessage()
        {
            App.NextMessageBoxAnswer = 2;
            // On the default connection the entry matches, and the COM message is filled into the
            // prompt. Answer 2 then opens the detailed form.
            Addon.ShowError(new COMException("-1116 - Could not commit transaction"));
            Assert.StartsWith("The Add-on 'Error add-on' detected a known issue (-1116 - Could not commit transaction).", App.LastMessageBoxText);
            ErrorForms().Single().Close();

            // After this restart the entry is skipped. No new box appears, since the last text is
            // unchanged, and the detailed form opens directly.
            _fixture.Restart(null, true);
            var shown = App.LastMessageBoxText;
            Addon.ShowError(new COMException("-1116 - Could not commit transaction"));
            Assert.Equal(shown, App.LastMessageBoxText);
            Assert.Single(ErrorForms());
            // Restarts with the default settings for the tests that follow.
            _fixture.Restart();
        }

        [Fact]
        public void Matcher_StackTraceConditionMustHold()
        {
            var count = LogEntries().Count;
            // The stack trace satisfies the entry's condition, so the error is absorbed: no form
            // opens and nothing is logged.
            Addon.ShowError(new TracedException("SubMenu returned value null", "  at SBO.UI.B1MenuItem.GetInnerSubMenus () [0x00012] in <0a1b>:0"));
            Assert.Empty(ErrorForms());
            Assert.Equal(count, LogEntries().Count);

            // The same message with a different trace fails the condition and is handled as an
            // unknown error.
            Addon.ShowError(new TracedException("SubMenu returned value null", "   at SBO.UI.B1Form.Close() in B1Form.cs:line 930"));
            Assert.Single(ErrorForms());
        }
    }
}
