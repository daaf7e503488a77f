/*
 * Runs the add-on runtime end to end. Each test starts it through Addon.Start with module A and
 * module B, drives user actions on the UI application (opening system forms, pressing, resizing,
 * double-clicking), then checks the lines the modules and forms wrote to RuntimeLog, usually
 * including their order. The constructor points the config folder and company database at a new
 * temporary folder before starting, so cached form XML, stored versions and permissions do not
 * carry over between tests. Dispose resets the static switches the test forms read, closes the
 * forms the tests opened, raises shutdown and restores the saved environment variables.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SAPbouiCOM;
using SBO.AddonLogic;
using SBO.DI;
using SBO.UI;
using SBO.UI.FormItems;
using SBOLicense;
using Xunit;
using Application = SAPbouiCOM.Application;
using Form = SAPbouiCOM.Form;

namespace Tests.SBO
{
    /// <summary>
    /// The add-on runtime from Addon.Start, driven by the UI stand-in's user actions: module A (this assembly, with an
    /// extended form, a system-form wrapper and a UDO form) and module B (an assembly of its own with one form).
    /// Each test gets its own user folder and company database.
    /// </summary>
    public class RuntimeTests : IDisposable
    {
        /// <summary>
        /// Form types Dispose closes: the two module A forms, module B's form and the system form
        /// types the tests open with UserOpensSystemForm.
        /// </summary>
        private static readonly string[] OwnFormTypes = { RuntimeForm.Type, RuntimeUdoForm.Type, "RTB_FORM", "139", "133", "134", "285" };
        /// <summary>
        /// A new GUID per test class instance gives each test its own folder, database file and
        /// form cache.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "runtime-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved so Dispose can put it back; if it was unset this is null, and setting null removes
        /// the variable again.
        /// </summary>
        private readonly string _oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string _oldDatabase = Environment.GetEnvironmentVariable("SBO_DI_DATABASE");
        /// <summary>
        /// Version 1.2.3 is the baseline that the upgrade test sees as "1.2.3 -&gt; 1.3.0".
        /// </summary>
        private readonly AddonData _data = new AddonData("Runtime test", "RuntimeTest", new Version(1, 2, 3));
        /// <summary>
        /// Only the first test asserts on this; the others rely on the start having worked.
        /// </summary>
        private readonly bool _started;

        public RuntimeTests()
        {
            // Set before Start, which uses them: the company database path and the CachedData
            // folder asserted later both sit under _folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _folder);
            Environment.SetEnvironmentVariable("SBO_DI_DATABASE", Path.Combine(_folder, "company.sqlite"));
            // RuntimeLog.Lines is static and shared, so it is cleared here; otherwise the exact
            // hook list in the first test would include earlier output.
            RuntimeLog.Lines.Clear();
            _started = Start();
        }

        public void Dispose()
        {
            // Both switches are static, so a test that sets them would otherwise change how the
            // next test's forms react to presses and closes.
            RuntimeForm.VetoPress = false;
            RuntimePartnerWrapper.PressOnClose = null;
            // ToList takes a snapshot first, because closing a form changes the set of open forms
            // being enumerated.
            foreach (var form in B1Form.GetOpenForms().Where(x => OwnFormTypes.Contains(x.TypeEx)).ToList())
                form.Close();
            // Ends the run the constructor started, so the next test's Start begins from a stopped
            // runtime.
            App.RaiseAppEvent(BoAppEventTypes.aet_ShutDown);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfig);
            Environment.SetEnvironmentVariable("SBO_DI_DATABASE", _oldDatabase);
        }

        private static Application App
        {
            get { return global::SBO.UI.Connection.SboApplication; }
        }

        /// <summary>
        /// Returns a copy, so an assertion works on a fixed sequence even if handlers log more
        /// lines later.
        /// </summary>
        private static string[] Lines
        {
            get { return RuntimeLog.Lines.ToArray(); }
        }

        private bool Start(params ModuleAdapter[] modules)
        {
            // With no arguments the default pair is started; any modules passed replace that pair
            // completely, as in the licence test with one licensed module.
            return Addon.Start("runtime-test", _data, modules.Length > 0 ? modules : new[] { new RuntimeModuleA(_data), RuntimeModuleB.Create(_data) });
        }

        private static void Press(string formUid, string itemUid)
        {
            // Clicks through the application's form collection, so the press takes the same event
            // route a user click would.
            App.Forms.Item(formUid).Items.Item(itemUid).Click();
        }

        private static Form OpenSystemFormWithButton(string formType)
        {
            // Adds a "BTN" button to the opened system form so there is an item for item-pressed
            // events.
            var form = App.UserOpensSystemForm(formType);
            form.Items.Add("BTN", BoFormItemTypes.it_BUTTON);
            return form;
        }

        [Fact]
        public void StartConnectsAndRunsTheSetupHooksInOrder()
        {
            Assert.True(_started);
            Assert.True(_data.ConnectedToUi && _data.ConnectedToDi);
            Assert.Equal(Path.Combine(_folder, "company.sqlite"), global::SBO.DI.Connection.SboCompany.CompanyDB);
            Assert.Equal("company", Addon.CurrentDatabaseName);
            Assert.Equal(2, Addon.AddonModules.Count);
            // Fixes the order of module A's setup hooks during Start, with the licence status
            // first; no line from module B appears in this list.
            Assert.Equal(new[]
            {
                "A licence LicenseDoesNotExist", "A tables", "A fields", "A udo", "A keys", "A data", "A language ln_English",
                "A menus", "A permissions", "A widgets", "A dead form actions", "A post startup"
            }, Lines);
        }

        [Fact]
        public void AnotherVersionUpgradesTheModulesOnceAndIsKeptPerCompany()
        {
            var newer = new AddonData("Runtime test", "RuntimeTest", new Version(1, 3, 0));
            // Two starts with 1.3.0 but only one upgrade line: after the first start the stored
            // version is 1.3.0, so the second start sees no change.
            Assert.True(Addon.Start("runtime-test", newer, new RuntimeModuleA(newer)));
            Assert.True(Addon.Start("runtime-test", newer, new RuntimeModuleA(newer)));
            Assert.Equal(new[] { "A upgrade 1.2.3 -> 1.3.0" }, Lines.Where(x => x.StartsWith("A upgrade")));
            // The stored version is read back from the company database, in the row keyed by the
            // add-on code.
            Assert.Equal("1.3.0", new B1Recordset("SELECT U_BOY_VERSION FROM [@BOY_SBO_VERSION] WHERE Code = 'RuntimeTest'").GetValueAsString("U_BOY_VERSION"));
        }

        [Fact]
        public void Licence_ModulesLearnThatNoLicenceExistsAndALicensedModuleDoesNotRun()
        {
            Assert.Equal(SboLicenseStatus.LicenseDoesNotExist, Addon.License.Status);
            // Cleared so that the empty checks below cover only the second start.
            RuntimeLog.Lines.Clear();
            // A module that requires a licence for product "RT-A" is not added when no licence
            // exists; none of its hooks log, and the status bar text names the product.
            var licensed = new RuntimeModuleA(_data) { ModuleLicenseCheck = true, ModuleProductIdentifier = "RT-A" };
            Assert.True(Start(licensed));
            Assert.Empty(Addon.AddonModules);
            Assert.Empty(Lines);
            Assert.Contains("RT-A", App.StatusBar.LastText);
        }

        [Fact]
        public void ItemEventsReachOnlyTheModulesWhoseFilterCoversThem_BeforeAndAfter()
        {
            var order = OpenSystemFormWithButton("139");
            var quotation = OpenSystemFormWithButton("133");
            // Module A should see the press on type 139 before and after the action, and nothing
            // from type 133, from clicks or from module B's form; module B should see its own
            // form's unload and nothing from 139.
            Press(order.UniqueID, "BTN");
            Press(quotation.UniqueID, "BTN");
            RuntimeModuleB.OpenForm().Close();
            Assert.Contains("A et_ITEM_PRESSED 139 before", Lines);
            Assert.Contains("A et_ITEM_PRESSED 139 after", Lines);
            Assert.Contains("B et_FORM_UNLOAD RTB_FORM after", Lines);
            Assert.DoesNotContain(Lines, x => x.StartsWith("A et_CLICK") || x.Contains(" 133 ") || x.StartsWith("A") && x.Contains("RTB_FORM"));
            Assert.DoesNotContain(Lines, x => x.StartsWith("B") && x.Contains(" 139 "));
        }

        [Fact]
        public void ModuleFormsGetTheEventsOfTheirOwnAssemblyAndTheirCurrentForm()
        {
            // Constructing the form opens it and registers it with the runtime.
            var form = new RuntimeForm();
            var formB = RuntimeModuleB.OpenForm();
            Press(form.UniqueID, "GO");
            formB.Close();
            Assert.Contains("current form " + form.UniqueID, Lines);
            Assert.Contains("form et_ITEM_PRESSED RT_FORM after", Lines);
            Assert.Contains("formB et_FORM_UNLOAD RTB_FORM after", Lines);
            Assert.DoesNotContain(Lines, x => x.StartsWith("form ") && x.Contains("RTB_FORM") || x.StartsWith("formB") && x.Contains("RT_FORM"));
            // The form's Owner is the module from its own assembly, which is why module B's form
            // events reach formB's handlers.
            Assert.Equal("ModuleB", formB.Owner.GetType().Name);
        }

        [Fact]
        public void BubbleEventFalseBeforeTheActionStopsTheAfterHandlers()
        {
            var form = new RuntimeForm();
            // Makes the form's before-press handler answer with BubbleEvent false.
            RuntimeForm.VetoPress = true;
            Press(form.UniqueID, "GO");
            Assert.Contains("form et_ITEM_PRESSED RT_FORM before", Lines);
            // Neither the after handler nor the press action, which logs "current form", may run.
            Assert.DoesNotContain(Lines, x => x.EndsWith("et_ITEM_PRESSED RT_FORM after") || x.StartsWith("current form"));
        }

        [Fact]
        public void RightClickPrintReportDataProgressBarAndWidgetEventsReachTheModuleAndItsForms()
        {
            var form = new RuntimeForm();
            // Drops the lines logged while the form opened, so the exact list below starts with
            // the right click.
            RuntimeLog.Lines.Clear();
            Assert.True(App.UserRightClicks(form.UniqueID, "GO"));
            // The assertion expects this print event to return false, while all the other events
            // return true.
            Assert.False(App.UserPrints(form.UniqueID));
            Assert.True(App.RaiseReportDataEvent(form.UniqueID));
            Assert.True(App.RaiseProgressBarEvent());
            Assert.True(App.RaiseWidgetEvent(form.UniqueID));
            // An event for a form UID with no open form is still handled and returns true.
            Assert.True(App.RaiseWidgetEvent("NO_FORM"));
            Assert.Equal(new[]
            {
                "A right click GO before", "form right click GO", "A right click GO after", "form right click GO",
                "A print RT_FORM", "adapter print RT_FORM", "A report data RT_FORM", "adapter report data RT_FORM",
                "A progress bar", "adapter progress bar", "A widget", "form widget RT_FORM"
            }, Lines);
        }

        [Fact]
        public void ExtendedFormsAreRegisteredCachedPerLanguageRemovedOnCloseAndSystemFormsWrapped()
        {
            var first = new RuntimeForm();
            // While open, the instance is found in the registry by its UID; after Close the same
            // lookup returns null.
            Assert.Same(first, B1Form.GetFormInstance<RuntimeForm>(first.UniqueID));
            first.Close();
            Assert.Null(B1Form.GetFormInstance<RuntimeForm>(first.UniqueID));
            var second = new RuntimeForm();
            // The first instance is built without cached XML, and the second is loaded from XML;
            // the cache file name differs by language, ending in _3 here and _1 in the Hebrew
            // test.
            Assert.False(first.FromXml);
            Assert.True(second.FromXml);
            Assert.True(File.Exists(Path.Combine(_folder, "Elderix", "RuntimeTest", "CachedData", "RT_FORM_3.xml")));

            var order = App.UserOpensSystemForm("139");
            // Opening system form 139 creates its wrapper, which receives the form's load event.
            Assert.Contains("wrapper " + order.UniqueID + " et_FORM_LOAD 139 after", Lines);
            Assert.NotNull(B1Form.GetFormInstance<RuntimeOrderWrapper>(order.UniqueID));
            // Constructing a form class without the B1Form attribute throws, and the message names
            // the missing attribute.
            Assert.Contains("B1Form attribute", Assert.ThrowsAny<Exception>(() => new RuntimeFormWithoutAttribute()).Message);
        }

        [Fact]
        public void ClosedWrappersLeaveTheRegistryWhenTheyRaiseAnItemEventWhileClosing()
        {
            // Tells the partner wrapper to press on this form while it is closing.
            RuntimePartnerWrapper.PressOnClose = new RuntimeForm().UniqueID;
            var partner = App.UserOpensSystemForm("134");
            var partnerUid = partner.UniqueID;
            partner.Close();
            // Two presses are logged, and afterwards neither partner wrapper type is left in the
            // registry, even though an event was raised during the close.
            Assert.Equal(2, Lines.Count(x => x == "current form " + RuntimePartnerWrapper.PressOnClose));
            Assert.Null(B1Form.GetFormInstance<RuntimePartnerWrapper>(partnerUid));
            Assert.Null(B1Form.GetFormInstance<RuntimeSecondPartnerWrapper>(partnerUid));
        }

        [Fact]
        public void AnchoredItemsFollowAResize()
        {
            var form = new RuntimeForm();
            // At 500 x 350 the button is at 400, 300.
            App.Forms.Item(form.UniqueID).Resize(500, 350);
            Assert.Equal(400, form.Buttons["GO"].Left);
            Assert.Equal(300, form.Buttons["GO"].Top);

            // Anchored again while the form is 100 wider than designed: it keeps its distance to the right edge.
            form.B1Anchors.Add(form.Buttons["GO"], B1AnchorStyles.Right | B1AnchorStyles.Bottom);
            // Width 500 to 600 adds 100 to Left (400 to 500), and height 350 to 400 adds 50 to Top
            // (300 to 350).
            App.Forms.Item(form.UniqueID).Resize(600, 400);
            Assert.Equal(500, form.Buttons["GO"].Left);
            Assert.Equal(350, form.Buttons["GO"].Top);
        }

        [Fact]
        public void HostedControlFillsTheFormAndIsDisposedOnClose()
        {
            var form = new RuntimeForm();
            // The docked placement fills the client area, so the control's width equals
            // ClientWidth.
            var control = form.DotNetUserControls.Add(() => new UserControl(), new DockedPlacement());
            Assert.True(control.IsHandleCreated);
            Assert.Equal(form.ClientWidth, control.Width);
            form.Close();
            Assert.True(control.IsDisposed);

            // Code that closes every open form of the process closes the hoster too: the next control gets a new one.
            System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList().ForEach(x => x.Invoke(new MethodInvoker(x.Close)));
            // A created handle shows that a new hosting form was made after the old one was
            // closed.
            Assert.True(new RuntimeForm().DotNetUserControls.Add(() => new UserControl(), new DockedPlacement()).IsHandleCreated);
        }

        [Fact]
        public void DoubleClickInTheHistoryWindowOpensTheRecordVersion()
        {
            // Sets up UDO RT_UDO with log table ART_UDO, which holds two logged versions of record
            // C1 with LogInst 1 and 2.
            new B1Recordset("INSERT INTO OUDO (Code, Name, TYPE, TableName, LogTable) VALUES ('RT_UDO', 'Runtime UDO', '1', 'RT_UDO', 'ART_UDO')");
            new B1Recordset("CREATE TABLE [@RT_UDO] (Code TEXT, Name TEXT, U_Text TEXT)");
            new B1Recordset("CREATE TABLE [@ART_UDO] (Code TEXT, Name TEXT, U_Text TEXT, LogInst INTEGER)");
            new B1Recordset("INSERT INTO [@ART_UDO] VALUES ('C1', 'C1', 'old text', 1), ('C1', 'C1', 'older text', 2)");
            new RuntimeUdoForm().Close();
            // This form stays open as the record form, so that the version form can be told apart
            // from it below.
            var record = new RuntimeUdoForm();

            var history = App.UserOpensSystemForm("285");
            // History form 285 gets matrix "3" with columns 1, 5 and 6, filled below with instance
            // 2, object RT_UDO and code C1.
            var matrix = (Matrix)history.Items.Add("3", BoFormItemTypes.it_MATRIX).Specific;
            foreach (var column in new[] { "1", "5", "6" })
                matrix.Columns.Add(column, BoFormItemTypes.it_EDIT);
            matrix.AddRow();
            ((EditText)matrix.Columns.Item("1").Cells.Item(1).Specific).Value = "2";
            ((EditText)matrix.Columns.Item("5").Cells.Item(1).Specific).Value = "RT_UDO";
            ((EditText)matrix.Columns.Item("6").Cells.Item(1).Specific).Value = "C1";
            matrix.Columns.Item("1").Cells.Item(1).Click();
            // A single click selects the cell before the double click that opens the version.
            matrix.Columns.Item("1").Cells.Item(1).Click(BoCellClickType.ct_Double);

            var version = B1Form.GetFormsOfType(RuntimeUdoForm.Type).Single(x => x.UniqueID != record.UniqueID);
            // The new form shows LogInst 2 ("older text") from the log table, and its field is
            // read-only.
            Assert.Equal("older text", version.InnerForm.DataSources.DBDataSources.Item("@ART_UDO").GetValue("U_Text", 0));
            Assert.False(version.Items["TEXT"].Enabled);
        }

        [Fact]
        public void ARestartMarksOpenFormsDeadAndReloadRunsTheAction()
        {
            var form = new RuntimeForm();
            // A second Start while a form is open marks that form dead through a title prefix.
            Assert.True(Start());
            Assert.StartsWith("[DEAD FORM INSTANCE]", form.Title);
            // Pressing the added reload button runs the form's reload action and closes the form.
            Press(form.UniqueID, "BOYSBOREFR");
            Assert.Contains("reload " + form.UniqueID, Lines);
            Assert.False(B1Form.IsFormOpen(form.UniqueID, false));
        }

        [Fact]
        public void PermissionTreeIsRegisteredOnceWithTheDefaultAccessOfEveryUser()
        {
            // Switches to its own database file and reconnects DI, so user rows can be inserted
            // before Start registers permissions.
            Environment.SetEnvironmentVariable("SBO_DI_DATABASE", Path.Combine(_folder, "users.sqlite"));
            var company = new SAPbobsCOM.Company();
            company.Connect();
            global::SBO.DI.Connection.Connect(company);
            new B1Recordset("INSERT INTO OUSR (INTERNAL_K, USER_CODE) VALUES (1, 'manager'), (2, 'clerk')");
            Assert.True(Start());
            // Starting twice checks that the tree and user rows are not added again.
            Assert.True(Start());
            Assert.Equal("RT_ALL", new B1Recordset("SELECT ParentID FROM OUPT WHERE PermId = 'RT_FORM'").GetValueAsString("ParentID"));
            Assert.Equal("RT_FORM", new B1Recordset("SELECT PermId FROM UPT1 WHERE FormId = 'RT_FORM'").GetValueAsString("PermId"));
            var access = "";
            // Ordered by PermId descending, RT_FORM comes before RT_ALL; with two users each,
            // "FFNN" means F for both users on RT_FORM and N on RT_ALL, and any duplicate rows
            // would lengthen the string.
            for (var rs = new B1Recordset("SELECT Permission FROM USR3 ORDER BY PermId DESC, UserLink"); !rs.EoF; rs.MoveNext())
                access += rs.GetValueAsString("Permission");
            Assert.Equal("FFNN", access);
        }

        [Fact]
        public void HebrewMirrorsFormsAndCachesThemApart_ALanguageChangeRerunsTheLanguageSetup()
        {
            // App is static, so Hebrew is set before Start and restored in finally even if an
            // assertion fails.
            App.Language = BoLanguages.ln_Hebrew;
            try
            {
                Assert.True(Start());
                var form = new RuntimeForm();
                // Mirroring puts GO at ClientWidth minus 360 from the left.
                Assert.Equal(form.ClientWidth - 300 - 60, form.Buttons["GO"].Left);
                Assert.True(File.Exists(Path.Combine(_folder, "Elderix", "RuntimeTest", "CachedData", "RT_FORM_1.xml")));
                // PrepareCaption removes the & accelerator marker.
                Assert.Equal("Ok", LanguageHandler.PrepareCaption("&Ok"));
            }
            finally
            {
                App.Language = BoLanguages.ln_English;
            }
            // The language change event reruns module A's language hook, now with English.
            App.RaiseAppEvent(BoAppEventTypes.aet_LanguageChanged);
            Assert.Equal(BoLanguages.ln_English, Addon.CurrentRunningLanguage);
            Assert.Equal("A language ln_English", Lines.Last());
        }

        [Fact]
        public void ShutdownEndsTheRunAndStopsTheRouting()
        {
            App.RaiseAppEvent(BoAppEventTypes.aet_ShutDown);
            // Run returns because shutdown was already raised, and module A logs its shutdown
            // hook.
            Addon.Run();
            Assert.Equal("A shutdown True", Lines.Last());
            RuntimeLog.Lines.Clear();
            // After shutdown, item events are no longer routed, so nothing is logged.
            Press(OpenSystemFormWithButton("139").UniqueID, "BTN");
            Assert.Empty(Lines);
        }
    }
}
