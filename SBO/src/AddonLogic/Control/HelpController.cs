using System;
using SBO.AddonLogic.Model;
using SBO.Businesslogic;
using SBO.UI;
using SBO.UI.Events;

namespace SBO.AddonLogic.Control
{
    /// <summary>
    /// Opens the module's help file when the client's help menu ("275") is chosen on one of the module's forms.
    /// </summary>
    public static class HelpController
    {
        private const string HelpMenuUid = "275";

        /// <summary>
        /// Module forms have no help topic; the help file opens when the active form's type is in the module's event filter.
        /// </summary>
        public static void ProcessHelpEventModuleFormAdapter(B1MenuEvent pVal, ModuleAdapter moduleAdapter, ModuleFormAdapter moduleForm, B1Form eventForm)
        {
            if (!IsHelpRequest(pVal) || moduleForm == null || eventForm == null || !Addon.IsFormTypeOfModule(moduleAdapter, eventForm.TypeEx))
                return;
            LaunchHelpFileIfRequired(moduleAdapter, new HelpEventArgs(true, null));
            pVal.BubbleEvent = false;
        }

        /// <summary>
        /// The form may set a topic or veto the help file in ShowHelp; either way the client's own help is suppressed.
        /// </summary>
        public static void ProcessHelpEventModuleFormAdapterEx(B1MenuEvent pVal, ModuleAdapter moduleAdapter, ModuleFormAdapterEx form)
        {
            if (!IsHelpRequest(pVal))
                return;
            var e = new HelpEventArgs(true, null);
            form.ShowHelp(e);
            LaunchHelpFileIfRequired(moduleAdapter, e);
            pVal.BubbleEvent = false;
        }

        /// <summary>
        /// Opens OverwrittenHelpFileName, or &lt;ProductIdentifier&gt;.chm in the add-on's DocumentationFolder; a bare file
        /// name is taken from that folder. A topic opens a page of a .chm file (ms-its) or an anchor of a URL.
        /// </summary>
        public static void LaunchHelpFileIfRequired(IModule module, HelpEventArgs e)
        {
            if (!e.BubbleEvent)
                return;
            var moduleAdapter = module as ModuleAdapter;
            var addonData = moduleAdapter != null && moduleAdapter.AddonData != null ? moduleAdapter.AddonData : Addon.AddonData;
            var file = moduleAdapter != null ? moduleAdapter.OverwrittenHelpFileName : null;
            if (string.IsNullOrEmpty(file))
                file = addonData.ProductIdentifier + ".chm";
            if (file.IndexOfAny(new[] { '\\', '/', ':' }) < 0)
                file = addonData.GetAddonDocumentationFolder() + "\\" + file;
            if (!string.IsNullOrEmpty(e.TopicId) && file.EndsWith(".chm", StringComparison.OrdinalIgnoreCase))
                file = "ms-its:" + file + "::/" + e.TopicId + ".htm";
            else if (!string.IsNullOrEmpty(e.TopicId) && file.Contains("://"))
                file += "#" + e.TopicId;
            ExternalLauncher.Run(file);
        }

        private static bool IsHelpRequest(B1MenuEvent pVal)
        {
            return pVal.InnerEvent.MenuUID == HelpMenuUid && pVal.InnerEvent.BeforeAction;
        }
    }
}
