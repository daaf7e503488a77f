/*
 * Lists each subfolder of a fixed folder under the user's application-data folder as an add-on.
 * For the selected add-on it shows the install location and version, the client's x86 and x64
 * versions, its event logs, and the ten newest warnings and errors of its "Current" log. It also
 * shows checkbox options and a DI API connection method, each backed by a file. ShowAddon is the
 * hub: the constructor and the add-on combo box call it, and it calls ShowEventLog and
 * ShowDiApiConnectionMethod. The fields carry the selection between handlers, and Option builds
 * its controller from _addon, so an add-on must be selected before Option is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RendaTo.Control;
using RendaTo.Model;
using RendaTo.Properties;

namespace RendaTo
{
    /// <summary>
    /// Main window: picks an add-on from %APPDATA%\Elderix and joins the controllers for it.
    /// </summary>
    public partial class MainForm : Form
    {
        private readonly AddonController _addonController = new AddonController();
        private readonly SystemInformationController _systemInformationController = new SystemInformationController();
        private readonly EventLogController _eventLogController = new EventLogController();
        private readonly OverviewController _overviewController = new OverviewController();
        /// <summary>
        /// Maps each option checkbox to the file type and location it toggles. A checkbox wired to
        /// checkBoxOption_Click but missing here throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<CheckBox, (FileType Type, FileLocation Location)> _options;
        /// <summary>
        /// Last add-on shown; ShowAddon compares the selection against it to skip a refresh for the
        /// same add-on.
        /// </summary>
        private AvaliableAddonsModel _addon;
        /// <summary>
        /// Empty when no add-on is selected or no location was found; while empty, AddOnFolder
        /// options and connection methods are unavailable.
        /// </summary>
        private string _addonLocation = string.Empty;
        /// <summary>
        /// Log whose events are in _events; ShowAddon reuses _events when this is the "Current" log
        /// instead of reading it twice.
        /// </summary>
        private AvaliableEventLogs _shownLog;
        private List<Event> _events = new List<Event>();

        public MainForm()
        {
            InitializeComponent();
            _options = new Dictionary<CheckBox, (FileType, FileLocation)>
            {
                { checkBoxUseAdoNetUser, (FileType.UseAdoNet, FileLocation.UserFolder) },
                { checkBoxUseAdoNetAll, (FileType.UseAdoNet, FileLocation.AddOnFolder) },
                { checkBoxProcessMonitorUser, (FileType.OverrideProcessMonitor, FileLocation.UserFolder) },
                { checkBoxProcessMonitorAll, (FileType.OverrideProcessMonitor, FileLocation.AddOnFolder) },
                { checkBoxStartupLogUser, (FileType.ExtendedLogStartup, FileLocation.UserFolder) },
                { checkBoxStartupLogAll, (FileType.ExtendedLogStartup, FileLocation.AddOnFolder) },
                { checkBoxBusinessLogicLogUser, (FileType.ExtendedLogBusinessLogic, FileLocation.UserFolder) },
                { checkBoxBusinessLogicLogAll, (FileType.ExtendedLogBusinessLogic, FileLocation.AddOnFolder) }
            };
            comboBoxResetXml.DataSource = _overviewController.GetValidValuesResetXml();

            // Each subfolder name is an add-on id; the list is sorted by folder name, not by the
            // human-readable name, and is empty when the folder is missing.
            var elderixFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Elderix";
            var addons = Directory.Exists(elderixFolder)
                ? Directory.GetDirectories(elderixFolder).Select(x => Path.GetFileName(x)).OrderBy(x => x)
                    .Select(x => new AvaliableAddonsModel(_addonController.GetHumanAddonName(x), elderixFolder + @"\" + x, x)).ToList()
                : new List<AvaliableAddonsModel>();
            comboBoxAddons.DataSource = addons;
            // If binding already raised SelectedIndexChanged, the guard in ShowAddon makes this
            // call a no-op for the same add-on; with an empty list it still runs once to draw the
            // "Not found" state.
            ShowAddon();
        }

        private void comboBoxAddons_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowAddon();
        }

        /// <summary>
        /// Fills overview, logs and options for the chosen add-on.
        /// </summary>
        private void ShowAddon()
        {
            var addon = comboBoxAddons.SelectedItem as AvaliableAddonsModel;
            // A null selection never returns early, so clearing the list always redraws the empty
            // state.
            if (addon == _addon && addon != null)
                return;

            _addon = addon;
            groupBoxOptions.Enabled = groupBoxDiApi.Enabled = groupBoxResetXml.Enabled = addon != null;
            // An empty location here later disables every AddOnFolder checkbox and drops
            // AddOnFolder connection methods.
            _addonLocation = addon == null ? string.Empty : _systemInformationController.GetAddonLocation(addon.AddonId);
            ShowInformation(pictureBoxLocation, labelLocation, _addonLocation);
            ShowInformation(pictureBoxVersion, labelVersion, addon == null ? string.Empty : _systemInformationController.GetAddonVersion(addon.AddonId));
            // The client versions do not depend on the add-on, so they are shown even when none is
            // selected.
            ShowInformation(pictureBoxSapX86, labelSapX86, _systemInformationController.GetSapVersionX86());
            ShowInformation(pictureBoxSapX64, labelSapX64, _systemInformationController.GetSapVersionX64());

            var logs = addon == null ? new List<AvaliableEventLogs>() : _eventLogController.GetEventlogs(addon.FolderPath);
            listBoxEventLogs.DataSource = logs;
            // Rebinding may change the list's selection; calling ShowEventLog here makes _shownLog
            // and _events match the new list before the "Current" log is looked up.
            ShowEventLog();
            var currentLog = logs.FirstOrDefault(x => x.Name == "Current");
            // If ShowEventLog just loaded "Current" (for example, it is the first entry and got
            // selected), its events are reused without reading the log again.
            var currentEvents = currentLog == null ? new List<Event>() : currentLog == _shownLog ? _events : _eventLogController.GetEventlog(currentLog.Path);
            // Keeps warnings and errors only, newest date first, at most ten: with 15 such
            // entries, the 5 oldest are dropped. Entries with equal dates keep their filtered
            // order, since the sort is stable.
            dataGridViewLatest.DataSource = _eventLogController.IncludeEntryBasedOnType(currentEvents, true, false, true)
                .OrderByDescending(x => x.Date).Take(10)
                .Select(x => new LatestWarningsAndErrorsViewModel(_overviewController.NumberOfDaysAgo(x.Date, x.Time), x.Message, x.Type)).ToList();

            // Option needs a non-null _addon, so the checkboxes and connection method are not
            // refreshed without one; their group boxes were disabled above.
            if (addon == null)
                return;

            foreach (var option in _options)
            {
                // User-folder options are always editable; add-on-folder options only when the
                // install location was found.
                option.Key.Enabled = option.Value.Location == FileLocation.UserFolder || _addonLocation != string.Empty;
                // Checked mirrors whether the option's file exists now, so the boxes show the disk
                // state. Setting Checked does not raise Click, so no file is written here.
                option.Key.Checked = Option(option.Value.Type).IsFilePresent(option.Value.Location);
            }

            ShowDiApiConnectionMethod();
        }

        private static void ShowInformation(PictureBox pictureBox, Label label, string value)
        {
            // A whitespace-only value counts as not found.
            var found = !string.IsNullOrWhiteSpace(value);
            pictureBox.Image = found ? Resources.GreenCircle : Resources.GreyCircle;
            label.Text = found ? value : "Not found";
        }

        private FileOptionController Option(FileType fileType)
        {
            // A new controller on each call, built from the current add-on's folder and install
            // location.
            return new FileOptionController(fileType, _addon.FolderPath, _addonLocation);
        }

        private void listBoxEventLogs_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowEventLog();
        }

        private void ShowEventLog()
        {
            var log = listBoxEventLogs.SelectedItem as AvaliableEventLogs;
            // The same guard as in ShowAddon: reselecting the loaded log does not read it again,
            // but a null selection always clears.
            if (log == _shownLog && log != null)
                return;

            _shownLog = log;
            try
            {
                _events = log == null ? new List<Event>() : _eventLogController.GetEventlog(log.Path);
            }
            catch (Win32Exception e)
            {
                // No program here opens the log's folder.
                MessageBox.Show(e.Message, "Error");
                // On failure the grid is emptied rather than left showing the previous log.
                _events = new List<Event>();
            }

            ShowEvents();
        }

        private void checkBoxEventType_CheckedChanged(object sender, EventArgs e)
        {
            ShowEvents();
        }

        private void ShowEvents()
        {
            // Each type checkbox toggles one type, so all three off shows an empty grid.
            dataGridViewEvents.DataSource = _eventLogController.IncludeEntryBasedOnType(_events, checkBoxWarning.Checked, checkBoxInformation.Checked, checkBoxError.Checked);
            dataGridViewEvents.AutoResizeColumns();
        }

        private void checkBoxOption_Click(object sender, EventArgs e)
        {
            var checkBox = (CheckBox)sender;
            var option = _options[checkBox];

            // Click fires after the box has toggled, so Checked is the wanted state: checked
            // creates the option's file, unchecked deletes it.
            if (checkBox.Checked)
                Option(option.Type).CreateFile(option.Location);
            else
                Option(option.Type).DeleteFile(option.Location);
        }

        /// <summary>
        /// Selects the stored method; a current-user file wins over an all-users file.
        /// </summary>
        private void ShowDiApiConnectionMethod()
        {
            // Methods stored in the add-on folder are offered only when its location is known.
            var methods = _overviewController.GetValidValuesDiApiConnectionMethod()
                .Where(x => x.Location == FileLocation.UserFolder || _addonLocation != string.Empty).ToList();
            var fileOption = Option(FileType.DiApiConnectMethod);

            // The user folder is checked first, so a value stored there wins over the add-on
            // folder's.
            foreach (var location in new[] { FileLocation.UserFolder, FileLocation.AddOnFolder })
            {
                var stored = fileOption.GetFileContentAsInteger(location);
                // Cookie is skipped because choosing it deletes the file instead of storing its
                // number. Example: a user file holding 2 selects the UserFolder entry whose method
                // value is 2.
                var method = methods.FirstOrDefault(x => x.Location == location && x.Method != DiApiConnectionMethod.Cookie && (int)x.Method == stored);

                if (method != null)
                {
                    method.ActiveSelection = true;
                    break;
                }
            }

            (methods.FirstOrDefault(x => x.ActiveSelection) ?? methods[0]).ActiveSelection = true;
            // The selected entry is the one marked ActiveSelection, which is the stored method or
            // otherwise the first offered method.
            comboBoxDiApi.DataSource = methods;
            comboBoxDiApi.SelectedItem = methods.First(x => x.ActiveSelection);
        }

        private void comboBoxDiApi_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // SelectionChangeCommitted is raised only by a user's choice, not by assigning
            // DataSource, so the rebinding in ShowDiApiConnectionMethod writes no file.
            var method = (DiApiConnectionMethodModel)comboBoxDiApi.SelectedItem;
            var fileOption = Option(FileType.DiApiConnectMethod);

            if (method.Method == DiApiConnectionMethod.Cookie)
                fileOption.DeleteFile(method.Location);
            else
                fileOption.CreateFile(method.Location, ((int)method.Method).ToString());

            // Re-reads the files so the combo box shows what is now stored. Choosing Cookie for
            // one location lets a value in the other location show again.
            ShowDiApiConnectionMethod();
        }

        private void buttonResetXml_Click(object sender, EventArgs e)
        {
            // The add-on's start code compares a Timestamp.ini in its install folder with the
            // user's cached copy, and clears the cached form XML when they differ.
            _overviewController.ResetXml(((ResetXmlModel)comboBoxResetXml.SelectedItem).Mode, _addon);
        }
    }
}
