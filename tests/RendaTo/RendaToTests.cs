/*
 * Checks the RendaTo add-on manager against a sandbox that each test instance builds. The
 * constructor makes a temp root holding an add-on user folder with a CachedData folder and three
 * event log files, and an install folder. It also writes a machine-registry key whose InstallPath
 * names that install folder. The model built from these folders feeds the event log, overview and
 * file option controllers and the main form. The module initializer moves the registry store to a
 * temp folder before any registry use, and Dispose removes the key and the whole root. Event
 * entries are dated relative to today, so the day counts hold on any run.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.Win32;
using RendaTo;
using RendaTo.Control;
using RendaTo.Model;
using Xunit;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Declared here so the compiler accepts [ModuleInitializer] on a framework that does not ship
    /// the attribute; the compiler finds it by its full name, so the namespace must stay
    /// System.Runtime.CompilerServices.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Tests.RendaTo
{
    /// <summary>
    /// Each test gets its own add-on folder, install folder and InstallPath under a temp folder.
    /// </summary>
    public class RendaToTests : IDisposable
    {
        /// <summary>
        /// One name serves as the registry subkey, the last folder of the user path and the LogName
        /// of every event file.
        /// </summary>
        private const string Id = "BOY_TOOLBOX";
        /// <summary>
        /// Dispose deletes this same key, so a test that fails midway still leaves no InstallPath
        /// behind for the next test.
        /// </summary>
        private const string AddonKey = @"SOFTWARE\WOW6432Node\SAP\Addon\" + Id;
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so each test instance gets its own
        /// root and never reads another test's files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "rendato-" + Guid.NewGuid().ToString("N"));
        private readonly string _install;
        private readonly AvaliableAddonsModel _addon;

        /// <summary>
        /// Mono fixes the machine registry's folder at its first use, so it points at a temp folder before any test runs.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTempRegistry()
        {
            // This must run before the first Registry call anywhere in the test module, because
            // the store folder is fixed at that first use and later changes are ignored.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "rendato-registry"));
        }

        public RendaToTests()
        {
            // The model receives this path as FolderPath, and the file option controllers treat it
            // as the user folder.
            var user = Path.Combine(_root, "Elderix", Id);
            _install = Path.Combine(_root, "install");
            // CachedData must exist so that the current-user reset test can see it disappear.
            Directory.CreateDirectory(Path.Combine(user, "CachedData"));
            Directory.CreateDirectory(Path.Combine(user, "Eventlogs"));
            Directory.CreateDirectory(_install);
            // The entries are Information today, Warning one day back and Error three days back,
            // all at 10:00.
            var events = "<Events LogName=\"" + Id + "\">" + Entry("Information", 0) + Entry("Warning", -1) + Entry("Error", -3) + "</Events>";
            // The current log and two archived logs get the same content; the archive names carry
            // timestamps, which is what the newest-first order in the event log test depends on.
            foreach (var name in new[] { "Eventlog", "Eventlog-20240101-101010-123", "Eventlog-20240301-090000-000" })
                File.WriteAllText(Path.Combine(user, "Eventlogs", name + ".xml"), events);
            // CreateSubKey opens the key if it is already there, so a key left over from a crashed
            // run is overwritten rather than causing a failure.
            using (var key = Registry.LocalMachine.CreateSubKey(AddonKey))
                key.SetValue("InstallPath", _install);
            // The first argument is the display name that the main form test expects to see in the
            // add-on combo box.
            _addon = new AvaliableAddonsModel("Toolbox", user, Id);
        }

        /// <summary>
        /// Builds one event element whose Date is today plus the given number of days at 10:00,
        /// written in the sortable "s" format (yyyy-MM-ddTHH:mm:ss); a value of -1 gives yesterday
        /// at 10:00, which the overview shows as "Yesterday (10:00)".
        /// </summary>
        private static string Entry(string type, int days)
        {
            return $"<Event Type=\"{type}\" Date=\"{DateTime.Today.AddDays(days).AddHours(10):s}\" Time=\"10:00\"><Message>{type}</Message></Event>";
        }

        public void Dispose()
        {
            // Passing false makes a missing key a no-op instead of an exception.
            Registry.LocalMachine.DeleteSubKeyTree(AddonKey, false);
            // The recursive delete also removes the files that the controllers created during the
            // test.
            Directory.Delete(_root, true);
        }

        [Fact]
        public void EventlogsListCurrentFirstThenArchivedNewestFirst_FilterLeavesOutUncheckedTypes()
        {
            var controller = new EventLogController();
            var logs = controller.GetEventlogs(_addon.FolderPath);
            // The live file is listed as "Current", and the archives follow by the timestamp in
            // their names, latest first.
            Assert.Equal(new[] { "Current", "Eventlog-20240301-090000-000", "Eventlog-20240101-101010-123" }, logs.Select(x => x.Name));
            var events = controller.GetEventlog(logs[0].Path);
            // With the flags false, true, true only the Warning entry drops out, and the kept
            // entries stay in file order.
            Assert.Equal(new[] { "Information", "Error" }, controller.IncludeEntryBasedOnType(events, false, true, true).Select(x => x.Type));
        }

        [Fact]
        public void NumberOfDaysAgo_CountsCalendarDays()
        {
            var controller = new OverviewController();
            // The count is in calendar days, so an entry at 10:00 yesterday is "Yesterday"
            // whatever the hour now; the time string is appended in parentheses.
            Assert.Equal("Yesterday (10:00)", controller.NumberOfDaysAgo(DateTime.Today.AddDays(-1).AddHours(10), "10:00"));
            Assert.Equal("3 Days ago (10:00)", controller.NumberOfDaysAgo(DateTime.Today.AddDays(-3).AddHours(10), "10:00"));
        }

        [Fact]
        public void FileOption_CreatedAndDeletedInItsLocationOnly()
        {
            var option = new FileOptionController(FileType.UseAdoNet, _addon.FolderPath, _install);
            // AddOnFolder resolves to the install folder, which is why the file is expected under
            // _install.
            option.CreateFile(FileLocation.AddOnFolder);
            Assert.True(File.Exists(Path.Combine(_install, "USE_ADO.txt")));
            // The copy in the user folder is independent, so a file in one location does not make
            // the other location count as present.
            Assert.False(option.IsFilePresent(FileLocation.UserFolder));
            option.DeleteFile(FileLocation.AddOnFolder);
            Assert.False(option.IsFilePresent(FileLocation.AddOnFolder));

            var suppress = new FileOptionController(FileType.SuppressUnableToCast, _addon.FolderPath, _install);
            // The second file type goes through the same create and check path, here in the user
            // folder.
            suppress.CreateFile(FileLocation.UserFolder);
            Assert.True(suppress.IsFilePresent(FileLocation.UserFolder));
        }

        [Fact]
        public void DiApiConnectMethod_CurrentUserNumberWinsOverAllUsers()
        {
            var option = new FileOptionController(FileType.DiApiConnectMethod, _addon.FolderPath, _install);
            // The two locations get different numbers so the result shows which one was read.
            option.CreateFile(FileLocation.AddOnFolder, ((int)DiApiConnectionMethod.CompanySetApplication).ToString());
            option.CreateFile(FileLocation.UserFolder, ((int)DiApiConnectionMethod.ApplicationGetCompany).ToString());
            // Both files exist, and the user folder's number comes back, matching the first
            // location passed.
            Assert.Equal((int)DiApiConnectionMethod.ApplicationGetCompany, option.GetFileContentAsInteger(FileLocation.UserFolder, FileLocation.AddOnFolder));
        }

        [Fact]
        public void ResetXml_CurrentUserDeletesCacheAndAllUsersWritesTimestamp()
        {
            var controller = new OverviewController();
            controller.ResetXml(ResetXmlMode.CurrentUser, _addon);
            // The current-user reset removes the whole CachedData folder of the add-on's user
            // folder.
            Assert.False(Directory.Exists(Path.Combine(_addon.FolderPath, "CachedData")));

            // The all-users reset shows a modal notice, which would block the test; the modal loop
            // keeps pumping messages, so this WinForms timer still ticks and closes every open
            // form, letting ResetXml return.
            using (var timer = new Timer { Interval = 100 })
            {
                // Closes the restart notice that the all-users reset shows.
                timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().ToList().ForEach(x => x.Close());
                timer.Start();
                controller.ResetXml(ResetXmlMode.AllUsers, _addon);
            }

            // The all-users reset is seen through the Timestamp.ini that it writes into the
            // install folder.
            Assert.True(File.Exists(Path.Combine(_install, "Timestamp.ini")));
        }

        [Fact]
        public void MainForm_OpensWithControlsFilled()
        {
            // These two files are what the last two assertions read back through the form's check
            // box and combo box.
            new FileOptionController(FileType.UseAdoNet, _addon.FolderPath, _install).CreateFile(FileLocation.UserFolder);
            new FileOptionController(FileType.DiApiConnectMethod, _addon.FolderPath, _install).CreateFile(FileLocation.AddOnFolder, "1");
            var appData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // On Mono the application data folder follows XDG_CONFIG_HOME, so the form's folder
            // lookups land in the temp root; finally restores the old value, and null removes the
            // variable.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _root);
            try
            {
                using (var form = new MainForm())
                {
                    form.Show();
                    // Show alone does not run the queued load work; DoEvents processes it so the
                    // controls are filled before they are read.
                    Application.DoEvents();
                    // Searches child controls recursively; Single fails the test if the name is
                    // missing or appears twice, and the cast goes through object so that any
                    // control type can be requested.
                    T Find<T>(string name) => (T)(object)form.Controls.Find(name, true).Single();
                    Assert.Equal("Toolbox", Find<ComboBox>("comboBoxAddons").Text);
                    Assert.Equal(_install, Find<Label>("labelLocation").Text);
                    // Three log files give three list entries, and the three events of the current
                    // log give three grid rows.
                    Assert.Equal(3, Find<ListBox>("listBoxEventLogs").Items.Count);
                    Assert.Equal(3, Find<DataGridView>("dataGridViewEvents").Rows.Count);
                    Assert.Equal("Yesterday (10:00)", Find<DataGridView>("dataGridViewLatest").Rows[0].Cells[0].Value);
                    Assert.True(Find<CheckBox>("checkBoxUseAdoNetUser").Checked);
                    // The DiApiConnectMethod file in the add-on folder shows up as the all-users
                    // entry, trailing space included.
                    Assert.Equal("CompanySetApplication - All Users ", Find<ComboBox>("comboBoxDiApi").Text);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            }
        }
    }
}
