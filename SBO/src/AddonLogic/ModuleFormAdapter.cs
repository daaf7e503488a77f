using SAPbouiCOM;
using SBO.UI;
using SBO.UI.Events;

namespace SBO.AddonLogic
{
    /// <summary>
    /// Event handler of a module for all forms; it sees every event routed to its module and filters on the form type itself.
    /// The handlers do nothing here, so overrides may call the base first.
    /// </summary>
    public abstract class ModuleFormAdapter
    {
        protected ModuleFormAdapter(AddonData addonData)
        {
            AddonData = addonData;
        }

        protected AddonData AddonData { get; private set; }

        /// <summary>
        /// The form of the event being handled; set by the module before each handler.
        /// </summary>
        public B1Form CurrentForm { get; set; }

        public virtual void EventItem(B1ItemEvent pVal, B1Form eventForm)
        {}

        public virtual void EventMenu(B1MenuEvent pVal, B1Form eventForm)
        {}

        public virtual void EventPrint(B1PrintEvent pVal, B1Form eventForm)
        {}

        public virtual void EventProgressBar(B1ProgressBarEvent pVal)
        {}

        public virtual void EventReportData(B1ReportDataEvent pVal, B1Form eventForm)
        {}

        public virtual void EventRightClick(B1RightClickEvent pVal, B1Form eventForm)
        {}

        public virtual void EventStatusBar(string text, BoStatusBarMessageType messageType)
        {}

        public virtual void EventExternal(ExternalEvent pVal, B1Form eventForm)
        {}

        public virtual void EventFormData(B1FormDataEvent pVal, B1Form eventForm)
        {}

        public virtual void EventWidget(B1WidgetEvent pVal)
        {}

        public virtual void SetupLastValueItems()
        {}
    }
}
