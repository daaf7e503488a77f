/*
 * Gives each error test its own add-on session: a fresh temp folder, environment variables pointed
 * into it, and a registry install path. ErrorModule and ErrorTestForm read static fields that the
 * tests set, such as the exception startup throws, the exception the Go button throws, and the
 * help topic or veto. Restart passes its arguments to these statics for one Addon.Start, clears
 * them, and then points the DI connection at the fixture's own company file. Dispose puts the old
 * variables back and deletes the registry key and the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SAPbouiCOM;
using SBO.AddonLogic;
using SBO.AddonLogic.Model;
using SBO.UI;
using SBO.UI.Events;
using Xunit;

namespace Tests.SBO
{
    /// <summary>
    /// Starts the add-on with ErrorModule on the stand-ins: user folder, install folder and company file in a temp folder.
    /// PATH is an empty folder, so no opener (xdg-open) exists and ExternalLauncher logs "Could not open ..." on every machine;
    /// for the whole class, as Mono remembers a missing opener for the rest of the process.
    /// </summary>
    public sealed class ErrorFixture : IDisposable
    {
        public const string Id = "BOY_ERRTEST";
        private const string AddonKey = @"SOFTWARE\WOW6432Node\SAP\Addon\" + Id;
        private static readonly string[] Variables = { "XDG_CONFIG_HOME", "APPDATA", "SBO_DI_DATABASE", "PATH" };
        /// <summary>
        /// Read while the fields are initialised, which runs before the constructor body changes
        /// the variables, so these are the values to restore; a variable that was unset is saved as
        /// null and removed again on restore.
        /// </summary>
        private readonly string[] _saved = Variables.Select(Environment.GetEnvironmentVariable).ToArray();
        private SAPbobsCOM.Company _company;

        public ErrorFixture()
        {
            // Format "N" gives 32 hex digits with no dashes, so each fixture gets a folder of its
            // own.
            Root = Path.Combine(Path.GetTempPath(), "sbo-error-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            Environment.SetEnvironmentVariable("APPDATA", Root);
            Environment.SetEnvironmentVariable("SBO_DI_DATABASE", Path.Combine(Root, "company.sqlite"));
            // CreateDirectory returns the folder's info, so PATH holds only this new, empty
            // folder.
            Environment.SetEnvironmentVariable("PATH", Directory.CreateDirectory(Path.Combine(Root, "no-opener")).FullName);
            using (var key = Registry.LocalMachine.CreateSubKey(AddonKey))
                key.SetValue("InstallPath", Path.Combine(Root, "install"));
            Data = new AddonData("Error add-on", Id, new Version(2, 0, 1));
            Module = new ErrorModule(Data);
            Restart();
        }

        public string Root { get; private set; }

        public string UserFolder { get { return Path.Combine(Root, "Elderix", Id); } }

        public AddonData Data { get; private set; }

        public ErrorModule Module { get; private set; }

        public SAPbobsCOM.Company Company { get { return _company; } }

        /// <summary>
        /// Starts the add-on again (Startup errors come from ErrorModule.SetupData), then works on this class's company file.
        /// </summary>
        public void Restart(Exception startupError = null, bool hana = false)
        {
            // The server type is set on the UI client's DI company before Start, so the add-on
            // sees HANA when hana is true.
            var uiCompany = (SAPbobsCOM.Company)Application.Company.GetDICompany();
            uiCompany.DbServerType = hana ? SAPbobsCOM.BoDataServerTypes.dst_HANADB : SAPbobsCOM.BoDataServerTypes.dst_MSSQL2016;
            ErrorModule.StartupError = startupError;
            try
            {
                Assert.True(Addon.Start("error tests", Data, Module));
            }
            finally
            {
                // Cleared in finally so a failed Start or assert does not leave a startup error or
                // HANA for the next restart.
                ErrorModule.StartupError = null;
                uiCompany.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2016;
            }
            // The company file is created and connected only on the first restart; later restarts
            // reuse it, so its data outlives restarts.
            if (_company == null)
            {
                _company = new SAPbobsCOM.Company { CompanyDB = Path.Combine(Root, "error-company.sqlite") };
                Assert.Equal(0, _company.Connect());
            }
            // Runs after Start, so the add-on's DI connection ends on error-company.sqlite rather
            // than the UI client's database.
            global::SBO.DI.Connection.Connect(_company);
        }

        /// <summary>
        /// Reuses the open UI connection when there is one, otherwise connects first.
        /// </summary>
        public static SAPbouiCOM.Application Application { get { return Connection.SboApplication ?? Connection.Connect("error tests"); } }

        public void Dispose()
        {
            for (int i = 0; i < Variables.Length; i++)
                Environment.SetEnvironmentVariable(Variables[i], _saved[i]);
            // False means no exception when the key is already gone.
            Registry.LocalMachine.DeleteSubKeyTree(AddonKey, false);
            // An IOException, such as from a file still in use, leaves the folder behind; other
            // exceptions still propagate.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    public class ErrorModule : ModuleAdapter
    {
        public static Exception StartupError;

        public ErrorModule(AddonData addonData) : base(addonData)
        {
        }

        public override AddonEventFilter SetupEventFilter()
        {
            return new AddonEventFilter();
        }

        public override void SetupData()
        {
            // Null means startup runs normally.
            if (StartupError != null)
                throw StartupError;
        }

        public override List<HelpButtonEntry> SetupHelpButtons()
        {
            var entry = new HelpButtonEntry(ErrorTestForm.FormType);
            // "HLP" is the uid of the help button that ErrorTestForm creates.
            entry.HelpButtonItems.Add(new HelpButtonItem("HLP", "Totals", "The sum of all lines.", "http://help.example/totals", null));
            return new List<HelpButtonEntry> { entry };
        }
    }

    /// <summary>
    /// A module form whose Go button throws ToThrow and whose ShowHelp sets HelpTopic (or vetoes).
    /// </summary>
    [B1Form(FormType, B1EventTypes.ItemPressed)]
    public class ErrorTestForm : ModuleFormAdapterEx
    {
        public const string FormType = "BOY_ERRT";
        public static Exception ToThrow;
        public static string HelpTopic;
        public static bool VetoHelp;

        public ErrorTestForm() : base("Error test", BoFormBorderStyle.fbs_Sizable, 300, 200)
        {
            // The buttons are built and saved as XML only when no saved layout loads; otherwise
            // the layout comes from XML.
            if (!LoadedFromXml())
            {
                Buttons.Add("GO", "Go", 80).Move(10, 10);
                Buttons.Add("HLP", "?", 20).Move(100, 40);
                Buttons.Add("NOHLP", "No help", 80).Move(10, 70);
                SaveToXML();
            }
            Visible = true;
        }

        public override void EventItem(B1ItemEvent pVal)
        {
            // The base handling runs before the Go press throws.
            base.EventItem(pVal);
            if (pVal.IsItemPressed("GO"))
                throw ToThrow;
        }

        public override void ShowHelp(HelpEventArgs e)
        {
            e.TopicId = HelpTopic;
            // Setting BubbleEvent to false vetoes the help request.
            e.BubbleEvent = !VetoHelp;
        }
    }

    /// <summary>
    /// An exception with a given stack trace (as SAP's or the framework's code would have thrown it).
    /// </summary>
    public class TracedException : Exception
    {
        private readonly string _trace;

        public TracedException(string message, string trace) : base(message)
        {
            _trace = trace;
        }

        /// <summary>
        /// Returns the given text instead of the trace the runtime records at the throw.
        /// </summary>
        public override string StackTrace { get { return _trace; } }
    }
}
