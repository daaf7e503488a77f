/*
 * Runs the example add-on once from start to shutdown and prints each step to the console. Main
 * starts the add-on with the greeting module. It then opens the form through the menu uid that
 * GreetingMenu handles, types a name, presses the button and prints the answer and the status bar
 * text. Finally it raises the shutdown event and calls Addon.Run. GreetingForm builds its layout
 * in code unless LoadedFromXml reports one, and answers presses of its button.
 */
using System;
using SAPbouiCOM;
using SBO.AddonLogic;
using SBO.UI;
using SBO.UI.Events;
using SBOLicense;

namespace ExampleAddon
{
    /// <summary>
    /// The example add-on: one module with one form. Main starts it on the stand-ins, then does the host's part once:
    /// the user opens the form from the menu, types a name, presses the button, and the client shuts down.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            var addonData = new AddonData("Example add-on", "ExampleAddon", new Version(1, 0, 0));
            // The first argument, if any, is the connection string, otherwise a fixed one is used;
            // when Start returns false, Main exits with code 1 before any form is opened.
            if (!Addon.Start(args.Length > 0 ? args[0] : "example-connection", addonData, new GreetingModule(addonData)))
                return 1;
            Console.WriteLine("Started: {0} {1}, licence {2}, user {3}", addonData.AddonHumanName, addonData.AddOnVersion,
                Addon.License.Status, Addon.CurrentUsername);

            var app = Connection.SboApplication;
            app.ActivateMenuItem(GreetingModule.OpenMenuUid);
            // Reads the active form, which is expected to be the one just created by
            // GreetingMenu.EventMenu for this menu uid.
            var form = app.Forms.ActiveForm;
            Console.WriteLine("Opened form {0} ({1}): \"{2}\", layout {3}", form.UniqueID, form.TypeEx, form.Title,
                GreetingForm.LastFromCache ? "from the XML cache" : "built in code and cached");
            // Typing "World" into NAME and pressing GREET should show "Hello, World!" in ANSWER
            // and "Greeted World" in the status bar.
            app.UserTypes(form.UniqueID, GreetingForm.NameUid, "World");
            form.Items.Item(GreetingForm.GreetUid).Click();
            Console.WriteLine("Pressed Greet: the form shows \"{0}\"", ((StaticText)form.Items.Item(GreetingForm.AnswerUid).Specific).Caption);
            Console.WriteLine("Status bar: \"{0}\"", app.StatusBar.LastText);

            app.RaiseAppEvent(BoAppEventTypes.aet_ShutDown);
            Addon.Run();
            Console.WriteLine("Shut down");
            return 0;
        }
    }

    /// <summary>
    /// The module: its menu-entry handler (a ModuleFormAdapter) and its form are found in this assembly at the start.
    /// </summary>
    internal class GreetingModule : ModuleAdapter
    {
        public const string OpenMenuUid = "EXAMPLE_OPEN";

        public GreetingModule(AddonData addonData) : base(addonData)
        {
        }

        public override AddonEventFilter SetupEventFilter()
        {
            return new AddonEventFilter();
        }

        public override void PostLicenseCheck(SboLicenseStatus licenseStatus)
        {
            Console.WriteLine("Module told the licence status: {0}", licenseStatus);
        }

        public override void EventShutdown(bool fullShutdown)
        {
            Console.WriteLine("Module told of the shutdown (full: {0})", fullShutdown);
        }
    }

    public class GreetingMenu : ModuleFormAdapter
    {
        public GreetingMenu(AddonData addonData) : base(addonData)
        {
        }

        public override void EventMenu(B1MenuEvent pVal, B1Form eventForm)
        {
            // Acting only on the after-action pass opens one form per menu activation rather than
            // one for each pass.
            if (pVal.InnerEvent.MenuUID == GreetingModule.OpenMenuUid && !pVal.InnerEvent.BeforeAction)
                new GreetingForm().Visible = true;
        }
    }

    [B1Form("EXAMPLE_GREET", B1EventTypes.ItemPressed)]
    public class GreetingForm : ModuleFormAdapterEx
    {
        /// <summary>
        /// Main uses these uids to type into and click the items of the opened form.
        /// </summary>
        public const string NameUid = "NAME", GreetUid = "GREET", AnswerUid = "ANSWER";

        public static bool LastFromCache { get; private set; }

        public GreetingForm() : base("Greeting", BoFormBorderStyle.fbs_Sizable, 300, 160)
        {
            // When a layout was loaded, the items already exist, so the constructor stops here;
            // otherwise it builds them and saves them with SaveToXML.
            LastFromCache = LoadedFromXml();
            if (LastFromCache)
                return;
            UserDatasources.Add(NameUid, BoDataType.dt_SHORT_TEXT, 50);
            StaticTexts.Add("NAMEL", "Name", 80).Move(10, 10);
            // The third argument binds the edit text to the user data source NAME (50 characters)
            // added above.
            EditTexts.Add(NameUid, "Name", NameUid, 150).Move(100, 10);
            StaticTexts.Add(AnswerUid, "", 250).Move(10, 40);
            Buttons.Add(GreetUid, "Greet", 80).Move(10, 100);
            SaveToXML();
        }

        public override void EventItem(B1ItemEvent pVal)
        {
            // The base handling runs first; presses on any item other than GREET end here.
            base.EventItem(pVal);
            if (!pVal.IsItemPressed(GreetUid))
                return;
            StaticTexts[AnswerUid].Caption = "Hello, " + EditTexts[NameUid].Value + "!";
            Notification.StatusbarSuccess("Greeted " + EditTexts[NameUid].Value);
        }
    }
}
