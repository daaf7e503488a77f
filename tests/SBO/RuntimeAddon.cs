/*
 * Supplies a small test add-on whose modules and forms write what they receive to RuntimeLog, so
 * tests can check the order of startup hooks and event dispatch. RuntimeModuleA filters item
 * presses on 139 and right clicks on RuntimeForm, logs each setup step and event, and vetoes
 * prints; RuntimeFormAdapter logs the CurrentForm it is handed. The B1Form-attributed classes are
 * forms and system-form wrappers, two of them for the same form type, and the static VetoPress and
 * PressOnClose change their behaviour. RuntimeModuleB compiles module B and its form into a
 * separate assembly on first use.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;
using SAPbouiCOM;
using SBO.AddonLogic;
using SBO.AddonLogic.Entities;
using SBO.AddonLogic.Model;
using SBO.UI;
using SBO.UI.Events;
using SBO.UI.FormItems;
using SBO.UI.SystemForms;
using SBOLicense;

namespace Tests.SBO
{
    /// <summary>
    /// What the test add-on's modules and forms saw, in order.
    /// </summary>
    public static class RuntimeLog
    {
        /// <summary>
        /// Static and never cleared in this file, so entries accumulate across tests until a caller
        /// clears the list. Add locks on the list itself.
        /// </summary>
        public static readonly List<string> Lines = new List<string>();

        public static void Add(string line)
        {
            lock (Lines)
                Lines.Add(line);
        }

        /// <summary>
        /// Produces text such as "et_ITEM_PRESSED 139 before": the event type, the form type and
        /// the phase.
        /// </summary>
        public static string Phase(B1ItemEvent e)
        {
            return e.EventType + " " + e.FormTypeEx + (e.InnerEvent.BeforeAction ? " before" : " after");
        }
    }

    /// <summary>
    /// Module A (in this assembly): covers item presses on the sales order (139) and has the forms below.
    /// </summary>
    public class RuntimeModuleA : ModuleAdapter
    {
        public RuntimeModuleA(AddonData addonData) : base(addonData)
        {
        }

        public override AddonEventFilter SetupEventFilter()
        {
            var filter = new AddonEventFilter();
            filter.Add(new AddonFilterEntry(BoEventTypes.et_ITEM_PRESSED, "139"));
            filter.Add(new AddonFilterEntry(BoEventTypes.et_RIGHT_CLICK, RuntimeForm.Type));
            return filter;
        }

        /// <summary>
        /// Each hook below only logs its name, so the log shows the order in which the add-on calls
        /// them.
        /// </summary>
        public override void PostLicenseCheck(SboLicenseStatus licenseStatus) { RuntimeLog.Add("A licence " + licenseStatus); }
        public override void SetupTables(ref bool metadataChanges) { RuntimeLog.Add("A tables"); }
        public override void SetupFields(ref bool metadataChanges) { RuntimeLog.Add("A fields"); }
        public override void SetupUDO(ref bool metadataChanges) { RuntimeLog.Add("A udo"); }
        public override void SetupKeys(ref bool metadataChanges) { RuntimeLog.Add("A keys"); }
        public override void SetupData() { RuntimeLog.Add("A data"); }
        public override void SetupLanguage() { RuntimeLog.Add("A language " + Addon.CurrentRunningLanguage); }
        public override void SetupMenuItems() { RuntimeLog.Add("A menus"); }
        public override void SetupWidgets() { RuntimeLog.Add("A widgets"); }
        public override void PostStartup() { RuntimeLog.Add("A post startup"); }
        public override void EventShutdown(bool fullShutdown) { RuntimeLog.Add("A shutdown " + fullShutdown); }
        /// <summary>
        /// Both versions are logged, so an upgrade test can see which pair was passed.
        /// </summary>
        public override void EventUpgrade(Version previousVersion, Version runningVersion, ref bool metadataChanges) { RuntimeLog.Add("A upgrade " + previousVersion + " -> " + runningVersion); }

        public override PermissionTree SetupUserPermissionTree()
        {
            RuntimeLog.Add("A permissions");
            // The root RT holds one group, RT_ALL, which has no form type; RT_ALL in turn holds
            // RT_FORM, which is tied to RuntimeForm's type.
            return new PermissionTree("RT", new PermissionEntry("RT_ALL", "Runtime", (string)null, false,
                new PermissionEntry("RT_FORM", "Runtime form", RuntimeForm.Type, true)));
        }

        public override List<DeadFormAction> SetupDebugDeadFormActions()
        {
            RuntimeLog.Add("A dead form actions");
            // For RuntimeForm, the dead-form action only logs "reload" with the form's uid.
            return new List<DeadFormAction> { new DeadFormAction(RuntimeForm.Type, x => RuntimeLog.Add("reload " + x.UniqueID)) };
        }

        public override void EventItem(B1ItemEvent pVal, B1Form eventForm)
        {
            RuntimeLog.Add("A " + RuntimeLog.Phase(pVal));
            // Logging before calling base puts A's line ahead of anything the base dispatch logs.
            base.EventItem(pVal, eventForm);
        }

        public override void EventRightClick(B1RightClickEvent pVal, B1Form eventForm)
        {
            RuntimeLog.Add("A right click " + pVal.InnerEvent.ItemUID + (pVal.InnerEvent.BeforeAction ? " before" : " after"));
            base.EventRightClick(pVal, eventForm);
        }

        /// <summary>Vetoes every print.</summary>
        public override void EventPrint(B1PrintEvent pVal, B1Form eventForm)
        {
            RuntimeLog.Add("A print " + eventForm.TypeEx);
            base.EventPrint(pVal, eventForm);
            // Set after base runs, so the veto holds whatever base did to BubbleEvent.
            pVal.BubbleEvent = false;
        }

        public override void EventReportData(B1ReportDataEvent pVal, B1Form eventForm)
        {
            RuntimeLog.Add("A report data " + eventForm.TypeEx);
            base.EventReportData(pVal, eventForm);
        }

        public override void EventProgressBar(B1ProgressBarEvent pVal)
        {
            RuntimeLog.Add("A progress bar");
            base.EventProgressBar(pVal);
        }

        public override void EventWidget(B1WidgetEvent pVal)
        {
            RuntimeLog.Add("A widget");
            base.EventWidget(pVal);
        }
    }

    /// <summary>
    /// Module A's handler for all forms: notes the CurrentForm it is given.
    /// </summary>
    public class RuntimeFormAdapter : ModuleFormAdapter
    {
        public RuntimeFormAdapter(AddonData addonData) : base(addonData)
        {
        }

        public override void EventItem(B1ItemEvent pVal, B1Form eventForm)
        {
            // Only after-action presses are logged, so a single press adds one line.
            if (pVal.EventType == BoEventTypes.et_ITEM_PRESSED && !pVal.InnerEvent.BeforeAction)
                RuntimeLog.Add("current form " + CurrentForm.UniqueID);
        }

        public override void EventPrint(B1PrintEvent pVal, B1Form eventForm) { RuntimeLog.Add("adapter print " + CurrentForm.TypeEx); }
        public override void EventReportData(B1ReportDataEvent pVal, B1Form eventForm) { RuntimeLog.Add("adapter report data " + CurrentForm.TypeEx); }
        public override void EventProgressBar(B1ProgressBarEvent pVal) { RuntimeLog.Add("adapter progress bar"); }
    }

    [B1Form(Type, B1EventTypes.ItemPressed)]
    public class RuntimeForm : ModuleFormAdapterEx
    {
        public const string Type = "RT_FORM";
        /// <summary>
        /// Static, so a test that sets it must reset it. While it is set, the form cancels presses
        /// on GO.
        /// </summary>
        public static bool VetoPress;

        public RuntimeForm() : base("Runtime", BoFormBorderStyle.fbs_Sizable, 400, 300)
        {
            // Without a cached layout, the button is built and saved, so the next instance loads
            // it. FromXml records which path ran.
            FromXml = LoadedFromXml();
            if (!FromXml)
            {
                Buttons.Add("GO", "Go", 60).Move(300, 250);
                SaveToXML();
            }
            AddSupportForHebrewLanguage();
            // Anchored right and bottom, so GO keeps its distance to those edges when the form
            // resizes; this runs on both paths.
            B1Anchors.Add(Buttons["GO"], B1AnchorStyles.Right | B1AnchorStyles.Bottom);
            Visible = true;
        }

        public bool FromXml { get; private set; }

        public override void EventItem(B1ItemEvent pVal)
        {
            base.EventItem(pVal);
            RuntimeLog.Add("form " + RuntimeLog.Phase(pVal));
            // BubbleEvent is cleared after base and the log line, so the press is logged but not
            // passed on.
            if (VetoPress && pVal.IsItemPressed("GO"))
                pVal.BubbleEvent = false;
        }

        public override void EventRightClick(B1RightClickEvent pVal) { RuntimeLog.Add("form right click " + pVal.InnerEvent.ItemUID); }
        public override void EventWidget(B1WidgetEvent pVal) { RuntimeLog.Add("form widget " + pVal.B1Form.TypeEx); }
    }

    /// <summary>
    /// Wraps the client's sales order when it loads.
    /// </summary>
    [B1Form("139")]
    public class RuntimeOrderWrapper : ModuleFormSystemForm
    {
        public override void EventItem(B1ItemEvent pVal)
        {
            // The wrapper's UniqueID shows which sales order instance received the event.
            RuntimeLog.Add("wrapper " + UniqueID + " " + RuntimeLog.Phase(pVal));
        }
    }

    /// <summary>
    /// Two wrappers of the business partner form (134); each presses GO on another form while the partner form closes.
    /// </summary>
    [B1Form("134")]
    public class RuntimePartnerWrapper : ModuleFormSystemForm
    {
        /// <summary>
        /// Holds the uid of the form whose GO is clicked. Being static, both wrappers read the same
        /// value, and it stays set until a test clears it.
        /// </summary>
        public static string PressOnClose;

        public override void EventItem(B1ItemEvent pVal)
        {
            if (pVal.IsFormClosed() && PressOnClose != null)
                Connection.SboApplication.Forms.Item(PressOnClose).Items.Item("GO").Click();
        }
    }

    /// <summary>
    /// Declares its own B1Form attribute for 134 and inherits the handler unchanged.
    /// </summary>
    [B1Form("134")]
    public class RuntimeSecondPartnerWrapper : RuntimePartnerWrapper
    {
    }

    /// <summary>
    /// A form of a UDO whose versions the history window (285) lists.
    /// </summary>
    [B1Form(Type)]
    public class RuntimeUdoForm : ModuleFormAdapterEx
    {
        public const string Type = "RT_UDOF";

        public RuntimeUdoForm() : base("Udo", BoFormBorderStyle.fbs_Sizable, 300, 200, "RT_UDO")
        {
            if (!LoadedFromXml())
            {
                // The @RT_UDO data source is added only when building from scratch; a cached
                // layout already carries it.
                InnerForm.DataSources.DBDataSources.Add("@RT_UDO");
                EditTexts.Add("TEXT", "Text").Move(10, 10);
                SaveToXML();
            }
            Visible = true;
        }
    }

    /// <summary>
    /// The harmless mistake the code checks for: an extended form without a B1Form attribute.
    /// </summary>
    public class RuntimeFormWithoutAttribute : ModuleFormAdapterEx
    {
        public RuntimeFormWithoutAttribute() : base("No attribute", BoFormBorderStyle.fbs_Sizable, 200, 200)
        {
        }
    }

    /// <summary>
    /// Module B lives in an assembly of its own (compiled once), as a second add-on module would.
    /// </summary>
    internal static class RuntimeModuleB
    {
        /// <summary>
        /// This source is compiled at runtime, and quotes are doubled inside the verbatim string.
        /// ModuleB returns a null filter, and FormB ignores whether a cached layout was found,
        /// opening empty if none was.
        /// </summary>
        private const string Source = @"
using SAPbouiCOM; using SBO.AddonLogic; using SBO.UI; using SBO.UI.Events; using Tests.SBO;
namespace RuntimeB
{
    public class ModuleB : ModuleAdapter
    {
        public ModuleB(AddonData addonData) : base(addonData) { }
        public override AddonEventFilter SetupEventFilter() { return null; }
        public override void EventItem(B1ItemEvent pVal, B1Form eventForm) { RuntimeLog.Add(""B "" + RuntimeLog.Phase(pVal)); base.EventItem(pVal, eventForm); }
    }
    [B1Form(""RTB_FORM"", B1EventTypes.ItemPressed)]
    public class FormB : ModuleFormAdapterEx
    {
        public FormB() : base(""B"", BoFormBorderStyle.fbs_Sizable, 200, 200) { LoadedFromXml(); Visible = true; }
        public override void EventItem(B1ItemEvent pVal) { RuntimeLog.Add(""formB "" + RuntimeLog.Phase(pVal)); }
    }
}";

        /// <summary>
        /// Set on first access to Assembly and reused after that, so the source is compiled once
        /// per process.
        /// </summary>
        private static Assembly _assembly;

        internal static ModuleAdapter Create(AddonData addonData)
        {
            // Passes addonData to ModuleB's only constructor.
            return (ModuleAdapter)Activator.CreateInstance(Assembly.GetType("RuntimeB.ModuleB"), addonData);
        }

        internal static ModuleFormAdapterEx OpenForm()
        {
            return (ModuleFormAdapterEx)Activator.CreateInstance(Assembly.GetType("RuntimeB.FormB"));
        }

        private static Assembly Assembly
        {
            get
            {
                if (_assembly != null)
                    return _assembly;
                // A unique temp file name, so separate runs never share the same DLL file.
                var parameters = new CompilerParameters { OutputAssembly = Path.Combine(Path.GetTempPath(), "RuntimeB-" + Guid.NewGuid().ToString("N") + ".dll") };
                // References the assemblies that define these types, among them the add-on library
                // (Addon), SAPbouiCOM (Form) and this test assembly (RuntimeLog), which module B's
                // source uses.
                foreach (var type in new[] { typeof(object), typeof(Uri), typeof(System.Windows.Forms.Form), typeof(System.Drawing.Color), typeof(Addon), typeof(Form), typeof(RuntimeLog) })
                    parameters.ReferencedAssemblies.Add(type.Assembly.Location);
                var result = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, Source);
                // A compile failure throws with the compiler output, and _assembly stays null, so
                // the next access compiles again.
                if (result.Errors.HasErrors)
                    throw new InvalidOperationException(string.Join(Environment.NewLine, result.Output.Cast<string>()));
                // Loads the written file and caches the result in the same statement.
                return _assembly = Assembly.LoadFrom(parameters.OutputAssembly);
            }
        }
    }
}
