using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using SAPbouiCOM;
using SBO.AddonLogic.Control;
using SBO.AddonLogic.Entities;
using SBO.AddonLogic.Model;
using SBO.DI;
using SBO.Enviroment;
using SBO.Logging;
using SBO.UI;
using SBO.UI.HostedForm;
using SBOLicense;

namespace SBO.AddonLogic
{
    /// <summary>
    /// The running add-on. Start connects to the client, reads the licence, sets the modules up and routes the client's
    /// events to them; Run waits until the client shuts the add-on down.
    /// </summary>
    public static partial class Addon
    {
        private const string LicenseDoesNotExistText = "No license exists for this add-on.";
        private static readonly Assembly SboAssembly = typeof(Addon).Assembly;
        private static readonly ManualResetEvent Stopped = new ManualResetEvent(true);
        private static readonly List<ModuleAdapter> Modules = new List<ModuleAdapter>();
        private static readonly Dictionary<ModuleAdapter, AddonEventFilter> ModuleFilters = new Dictionary<ModuleAdapter, AddonEventFilter>();
        private static readonly Dictionary<ModuleAdapter, List<HelpButtonEntry>> HelpButtons = new Dictionary<ModuleAdapter, List<HelpButtonEntry>>();
        private static readonly ModuleFormCollection SboForms = new ModuleFormCollection();
        private static AddonEventFilter _deadFormFilter = new AddonEventFilter();
        private static Application _application;
        private static bool _starting;

        public static AddonData AddonData { get; private set; }

        public static List<IModule> AddonModules { get; private set; } = new List<IModule>();

        public static BoLanguages CurrentRunningLanguage { get; private set; }

        /// <summary>
        /// Language part of the form cache file names, e.g. 3 for ln_English.
        /// </summary>
        public static int LanguageIdentifier
        {
            get { return (int)CurrentRunningLanguage; }
        }

        public static License License { get; private set; }

        public static string CurrentInstallationId { get; private set; }

        public static CachedStartupInformation CachedStartupInformation { get; private set; }

        public static DateTime AddonStartTime { get; private set; }

        public static string CurrentCompanyName { get; private set; }

        public static string CurrentDatabaseName { get; private set; }

        public static string CurrentUsername { get; private set; }

        public static SAPbobsCOM.BoDataServerTypes CurrentDatabaseType { get; private set; }

        public static bool IsHanaConnection { get; private set; }

        /// <summary>
        /// Connects to the client and its company, checks the licence, runs the modules' setup hooks and subscribes the
        /// client's events. Returns false (after showing the error) when the start fails. Does not block: see Run.
        /// </summary>
        public static bool Start(string connectionString, AddonData addonData, params ModuleAdapter[] modules)
        {
            if (_application != null)
                Detach();
            _starting = true;
            AddonStartTime = DateTime.Now;
            AddonData = addonData;
            try
            {
                Connect(connectionString);
                ResetCachedXmlOnNewTimestamp();
                var openBefore = B1Form.GetOpenFormsUIDs();
                // A new run knows none of the forms that are open in the client (an earlier run's forms are marked dead).
                ModuleFormAdapterExFormController.ModuleForms.Clear();
                ModuleFormAdapterExFormController.RegisterSboFunctionFormsWithAttributeAutomatically(addonData);
                SboForms.Clear();
                ModuleFormAdapterController.FindAndRegisterForms(SboAssembly, SboForms, addonData);
                CheckLicense(modules);
                SetupModules(openBefore);
                Stopped.Reset();
                Attach();
                Each(x => x.PostStartup());
                return true;
            }
            catch (Exception ex)
            {
                ShowError(ex);
                return false;
            }
            finally
            {
                _starting = false;
            }
        }

        /// <summary>
        /// Blocks until the client's shutdown (or company change / server termination) ends the add-on; returns at once
        /// when no add-on is running.
        /// </summary>
        public static void Run()
        {
            Stopped.WaitOne();
        }

        internal static bool IsFormTypeOfModule(ModuleAdapter module, string formType)
        {
            AddonEventFilter filter;
            return ModuleFilters.TryGetValue(module, out filter) && filter.Entries.Any(x => x.FormType == formType);
        }

        private static void Connect(string connectionString)
        {
            _application = SBO.UI.Connection.Connect(connectionString);
            AddonData.ConnectedToUi = true;
            var uiCompany = _application.Company;
            CurrentRunningLanguage = _application.Language;
            CurrentUsername = uiCompany.UserName;
            CurrentCompanyName = uiCompany.Name;
            CurrentDatabaseName = uiCompany.DatabaseName;
            CurrentInstallationId = uiCompany.InstallationId;

            var company = (SAPbobsCOM.Company)uiCompany.GetDICompany();
            SBO.DI.Connection.Connect(company);
            AddonData.ConnectedToDi = company.Connected;
            CurrentDatabaseType = company.DbServerType;
            IsHanaConnection = CurrentDatabaseType == SAPbobsCOM.BoDataServerTypes.dst_HANADB;
            SboVersion.Raw = company.Version;
            var major = (SboVersionMajor)(SboVersion.Raw / 10000);
            CachedStartupInformation = new CachedStartupInformation(CurrentRunningLanguage.ToString(), CurrentDatabaseName,
                Convert.ToString(AddonData.AddOnVersion), SboVersion.Raw,
                Enum.IsDefined(typeof(SboVersionMajor), major) ? major : (SboVersionMajor?)null, CurrentUsername, CurrentInstallationId);
        }

        /// <summary>
        /// The framework holds no licence data, so the status is LicenseDoesNotExist; the check stays in force: a module
        /// that requires its own licence component runs only when the licence holds a valid one, and every running module
        /// learns the status through PostLicenseCheck.
        /// </summary>
        private static void CheckLicense(IEnumerable<ModuleAdapter> modules)
        {
            License = LicenseController.CreateLicenseDoesNotExistLicense(LicenseDoesNotExistText);
            Modules.Clear();
            foreach (var module in modules)
            {
                if (module.ModuleLicenseCheck && !LicenseController.IsComponentValid(module.ModuleProductIdentifier, License))
                    Notification.StatusbarWarning(string.Format("{0}: module {1} is not licensed ({2})",
                        AddonData.AddonHumanName, module.ModuleProductIdentifier, License.InvalidReasonText));
                else
                    Modules.Add(module);
            }
            AddonModules = Modules.Cast<IModule>().ToList();
            Each(x => x.PostLicenseCheck(License.Status));
        }

        /// <summary>
        /// RendaTo's "Reset XML / All users" writes a new Timestamp.ini into the install folder: when it differs from the
        /// copy kept in CachedData, the user's cached form XML is deleted and the new content kept there.
        /// </summary>
        private static void ResetCachedXmlOnNewTimestamp()
        {
            var timestamp = AddonData.GetInstallFolder() + "\\Timestamp.ini";
            var kept = AddonData.GetUserCachedDataFolder() + "\\Timestamp.ini";
            if (!File.Exists(timestamp) || File.Exists(kept) && File.ReadAllText(kept) == File.ReadAllText(timestamp))
                return;
            Directory.Delete(AddonData.GetUserCachedDataFolder(), true);
            File.Copy(timestamp, AddonData.GetUserCachedDataFolder() + "\\Timestamp.ini");
        }

        /// <summary>
        /// The version the add-on last ran with on this company (table @BOY_SBO_VERSION, Code = product identifier), or null.
        /// </summary>
        private static AddonVersion GetStoredVersion()
        {
            var stored = B1RecordsetCommand.Query(QueryParsingOptions.Default, "SELECT U_BOY_VERSION FROM [@BOY_SBO_VERSION] WHERE Code = @code",
                new B1RecordsetCommandParameter("code", AddonData.ProductIdentifier));
            return stored.EoF ? null : new AddonVersion(AddonData.ProductIdentifier, AddonData.ProductIdentifier, new Version(stored.GetValueAsString("U_BOY_VERSION")));
        }

        private static void StoreVersion(AddonVersion stored, AddonVersion running)
        {
            B1RecordsetCommand.Query(QueryParsingOptions.Default, stored == null
                    ? "INSERT INTO [@BOY_SBO_VERSION] (Code, Name, U_BOY_VERSION) VALUES (@code, @name, @version)"
                    : "UPDATE [@BOY_SBO_VERSION] SET U_BOY_VERSION = @version WHERE Code = @code",
                new B1RecordsetCommandParameter("code", running.Code), new B1RecordsetCommandParameter("name", running.ProductIdentifier),
                new B1RecordsetCommandParameter("version", running.Version.ToString()));
        }

        private static void SetupModules(ICollection<string> openBefore)
        {
            var metadataChanges = false;
            Each(x => x.SetupTables(ref metadataChanges));
            Each(x => x.SetupFields(ref metadataChanges));
            Each(x => x.SetupUDO(ref metadataChanges));
            Each(x => x.SetupKeys(ref metadataChanges));
            Guard(() =>
            {
                // An add-on that last ran with another version upgrades its modules, then the running version is kept.
                var stored = GetStoredVersion();
                var running = new AddonVersion(AddonData.ProductIdentifier, AddonData.ProductIdentifier, AddonData.AddOnVersion);
                if (stored != null && stored.Version == running.Version)
                    return;
                if (stored != null)
                    Each(x => x.EventUpgrade(stored.Version, running.Version, ref metadataChanges));
                StoreVersion(stored, running);
            });
            if (metadataChanges)
                Log.WriteDefaultLogEntry(AddonData.AddonHumanName + " changed the database structure");
            Each(x => x.SetupData());
            Each(x =>
            {
                x.RegisterModuleFormsAutomatically(x);
                x.RegisterHostedB1FormsAutomatically(x);
                ModuleFormAdapterExFormController.RegisterFormsWithAttributeAutomatically(x);
            });
            Each(x =>
            {
                x.SetupLanguageAutomatically(x);
                x.SetupLanguage();
            });
            Each(x => x.SetupMenuItems());
            ModuleFilters.Clear();
            HelpButtons.Clear();
            var formFilter = ModuleFormAdapterExFormController.SetupEventFilter();
            Each(x =>
            {
                // A module's filter also covers the extended forms (B1Form attribute) of its own assembly.
                var formTypes = x.GetType().Assembly.GetTypes().Where(t => typeof(IModuleFormEx).IsAssignableFrom(t) && !t.IsAbstract)
                    .Select(t => Attribute.GetCustomAttribute(t, typeof(B1FormAttribute)) as B1FormAttribute)
                    .Where(a => a != null).Select(a => a.FormType).ToList();
                var filter = new AddonEventFilter();
                filter.Entries.AddRange(x.EventFilter.Entries);
                var ownFilter = x.SetupEventFilter();
                if (ownFilter != null)
                    filter.Entries.AddRange(ownFilter.Entries);
                filter.Entries.AddRange(formFilter.Entries.Where(e => formTypes.Contains(e.FormType)));
                // Anchors and hosted controls follow every resize; a double click in the history window (form 285)
                // can open an older version of a record of the module's forms.
                filter.Entries.AddRange(formTypes.Select(t => new AddonFilterEntry(BoEventTypes.et_FORM_RESIZE, t)));
                if (formTypes.Count > 0)
                    filter.Entries.Add(new AddonFilterEntry(BoEventTypes.et_DOUBLE_CLICK, "285") { ItemUid = "3" });
                // A press of an item that has a help entry opens the help popup beside it.
                HelpButtons[x] = x.SetupHelpButtons() ?? new List<HelpButtonEntry>();
                filter.Entries.AddRange(HelpButtons[x].SelectMany(h => h.HelpButtonItems.Select(i =>
                    new AddonFilterEntry(BoEventTypes.et_ITEM_PRESSED, h.FormType) { ItemUid = i.ItemUid })));
                ModuleFilters[x] = filter;
            });
            Each(x => RegisterPermissionTree(x.SetupUserPermissionTree()));
            Each(x => x.SetupWidgets());
            Each(x => x.SetupLastValueItems());
            ModuleFormAdapterExFormController.DeadFormActions.Clear();
            Each(x => ModuleFormAdapterExFormController.DeadFormActions.AddRange(x.SetupDebugDeadFormActions() ?? new List<DeadFormAction>()));
            // Forms of a registered type that were open before this start belong to an earlier run of the add-on.
            ModuleFormAdapterExFormController.MarkCurrentOpenFormsAsDead(openBefore);
            _deadFormFilter = new AddonEventFilter();
            ModuleFormAdapterExFormController.SetupEventFilterForDeadForms(_deadFormFilter);
        }

        /// <summary>
        /// Writes a module's permission tree into the company's user authorizations once: each entry into OUPT (below its
        /// parent), its form types into UPT1 and every user's default access into USR3 (F = full, N = none). Entries that
        /// exist already keep what the users' administrator set.
        /// </summary>
        private static void RegisterPermissionTree(PermissionTree tree)
        {
            if (tree != null)
                tree.Children.ForEach(x => RegisterPermission(x, tree.Parent));
        }

        private static void RegisterPermission(PermissionEntry entry, string parentId)
        {
            var id = new B1RecordsetCommandParameter("id", entry.Id);
            if (B1RecordsetCommand.Query(QueryParsingOptions.Default, "SELECT COUNT(*) AS N FROM OUPT WHERE PermId = @id", id).GetValueAsInteger("N") == 0)
            {
                B1RecordsetCommand.Query(QueryParsingOptions.Default, "INSERT INTO OUPT (PermId, Name, ParentID) VALUES (@id, @name, @parent)", id,
                    new B1RecordsetCommandParameter("name", entry.Name), new B1RecordsetCommandParameter("parent", parentId));
                foreach (var formType in entry.FormTypes ?? new List<string>())
                    B1RecordsetCommand.Query(QueryParsingOptions.Default, "INSERT INTO UPT1 (PermId, FormId) VALUES (@id, @form)", id, new B1RecordsetCommandParameter("form", formType));
                B1RecordsetCommand.Query(QueryParsingOptions.Default, "INSERT INTO USR3 (UserLink, PermId, Permission) SELECT INTERNAL_K, @id, @access FROM OUSR", id,
                    new B1RecordsetCommandParameter("access", entry.DefaultFullAccess ? "F" : "N"));
            }
            foreach (var child in entry.Children ?? new PermissionEntry[0])
                RegisterPermission(child, entry.Id);
        }

        private static void Shutdown(bool fullShutdown)
        {
            if (!fullShutdown)
                Each(x => x.RemoveMenuItems());
            Each(x => x.EventShutdown(fullShutdown));
            Detach();
            HosterController.Stop();
            Stopped.Set();
        }

        /// <summary>
        /// Runs the action for every running module (optionally only those whose filter covers the event); an exception
        /// of one module is shown and does not stop the others.
        /// </summary>
        private static void Each(Action<ModuleAdapter> action, Func<ModuleAdapter, bool> covers = null)
        {
            foreach (var module in Modules.ToList())
            {
                if (covers == null || covers(module))
                    Guard(() => action(module));
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
    }
}
