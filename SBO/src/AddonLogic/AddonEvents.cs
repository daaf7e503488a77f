/*
 * Subscribes handlers to ten client event types. Each handler wraps the raw event, passes it to
 * framework handlers, then through Route to SBO's own module forms and the running modules, and
 * finally copies the wrapper's BubbleEvent back to the client. Item, form data and right-click
 * events reach a module only when IsCovered finds a matching entry in ModuleFilters, which setup
 * builds. Every call runs inside Guard or Each, so one failing handler is reported while the rest
 * still run. Attach needs a connected _application; Detach clears it, which tells Start whether a
 * previous run must be detached.
 */
using System;
using System.Linq;
using SAPbouiCOM;
using SBO.AddonLogic.Control;
using SBO.AddonLogic.View;
using SBO.UI;
using SBO.UI.Events;

namespace SBO.AddonLogic
{
    /// <summary>
    /// Routes the client's events: first to SBO's own forms, then to every running module. Item, form data and
    /// right-click events reach a module only when its filter covers them.
    /// </summary>
    public static partial class Addon
    {
        private static void Attach()
        {
            _application.ItemEvent += OnItemEvent;
            _application.MenuEvent += OnMenuEvent;
            _application.FormDataEvent += OnFormDataEvent;
            _application.RightClickEvent += OnRightClickEvent;
            _application.PrintEvent += OnPrintEvent;
            _application.ReportDataEvent += OnReportDataEvent;
            _application.ProgressBarEvent += OnProgressBarEvent;
            _application.WidgetEvent += OnWidgetEvent;
            _application.StatusBarEvent += OnStatusBarEvent;
            _application.AppEvent += OnAppEvent;
        }

        private static void Detach()
        {
            _application.ItemEvent -= OnItemEvent;
            _application.MenuEvent -= OnMenuEvent;
            _application.FormDataEvent -= OnFormDataEvent;
            _application.RightClickEvent -= OnRightClickEvent;
            _application.PrintEvent -= OnPrintEvent;
            _application.ReportDataEvent -= OnReportDataEvent;
            _application.ProgressBarEvent -= OnProgressBarEvent;
            _application.WidgetEvent -= OnWidgetEvent;
            _application.StatusBarEvent -= OnStatusBarEvent;
            _application.AppEvent -= OnAppEvent;
            // With _application null, the next Start skips Detach, so handlers are not removed
            // from a released connection.
            _application = null;
        }

        private static void OnItemEvent(string formUid, ref ItemEvent pVal, out bool bubbleEvent)
        {
            var e = new B1ItemEvent(formUid, pVal);
            var form = new B1Form(formUid);
            // A ref parameter cannot be used inside a lambda, so pVal is copied to a local the
            // filter lambda can capture; the same holds for info in the other handlers.
            var info = pVal;
            Guard(() => ModuleFormAdapterExFormController.EventItemForSboFunctions(e, SboAssembly));
            Guard(() => HostedB1FormAdapterController.EventItem(e));
            // Runs before any module sees the event, so a dead form is reloaded and closed first.
            Guard(() => ReloadDeadForm(e, form));
            // Modules whose filter covers the event get EventItem and then the help-button check.
            // Help items were added to the filter at setup, so their presses always get here.
            Route(form, x => x.EventItem(e, form), x =>
            {
                x.EventItem(e, form);
                ShowHelpButton(x, e, form);
            }, x => IsCovered(x, info.EventType, info.FormTypeEx, info.ItemUID));
            // Read after every handler has run, so any handler that sets BubbleEvent to false
            // cancels the client's action.
            bubbleEvent = e.BubbleEvent;
        }

        private static void OnMenuEvent(ref MenuEvent pVal, out bool bubbleEvent)
        {
            var e = new B1MenuEvent(pVal);
            B1Form form = null;
            // If reading the active form throws, form stays null: SBO-function handling is
            // skipped, but Route still runs with a null form.
            Guard(() => form = B1Form.ActiveForm);
            if (form != null)
                Guard(() => ModuleFormAdapterExFormController.EventMenuForSboFunctions(e, form, SboAssembly));
            // Menu events are not filtered, so every running module receives every menu event.
            Route(form, x => x.EventMenu(e, form), x => x.EventMenu(e, form));
            bubbleEvent = e.BubbleEvent;
        }

        private static void OnFormDataEvent(ref BusinessObjectInfo businessObjectInfo, out bool bubbleEvent)
        {
            var e = new B1FormDataEvent(businessObjectInfo);
            var form = new B1Form(businessObjectInfo.FormUID);
            var info = businessObjectInfo;
            Guard(() => ModuleFormAdapterExFormController.EventFormDataForSboFunctions(e, SboAssembly));
            // Form data events carry no item, so null is passed as the item id.
            Route(form, x => x.EventFormData(e, form), x => x.EventFormData(e, form), x => IsCovered(x, info.EventType, info.FormTypeEx, null));
            bubbleEvent = e.BubbleEvent;
        }

        private static void OnRightClickEvent(ref ContextMenuInfo eventInfo, out bool bubbleEvent)
        {
            var e = new B1RightClickEvent(eventInfo);
            var form = new B1Form(eventInfo.FormUID);
            var info = eventInfo;
            string formType = null;
            // If the type cannot be read, formType stays null and the filter check runs with null.
            Guard(() => formType = form.TypeEx);
            Guard(() => ModuleFormAdapterExFormController.EventRightClickForSboFunctions(e, SboAssembly));
            // Not sent through Route, so the SBO form adapters receive no CurrentForm for
            // right-click events.
            EachSboForm(x => x.EventRightClick(e, form));
            Each(x => x.EventRightClick(e, form), x => IsCovered(x, info.EventType, formType, info.ItemUID));
            bubbleEvent = e.BubbleEvent;
        }

        private static void OnPrintEvent(ref PrintEventInfo eventInfo, out bool bubbleEvent)
        {
            var e = new B1PrintEvent(eventInfo);
            var form = new B1Form(eventInfo.FormUID);
            // Print and report data events are not filtered and reach every running module.
            Route(form, x => x.EventPrint(e, form), x => x.EventPrint(e, form));
            bubbleEvent = e.BubbleEvent;
        }

        private static void OnReportDataEvent(ref ReportDataInfo eventInfo, out bool bubbleEvent)
        {
            var e = new B1ReportDataEvent(eventInfo);
            var form = new B1Form(eventInfo.FormUID);
            Route(form, x => x.EventReportData(e, form), x => x.EventReportData(e, form));
            bubbleEvent = e.BubbleEvent;
        }

        private static void OnProgressBarEvent(ref ProgressBarEvent pVal, out bool bubbleEvent)
        {
            var e = new B1ProgressBarEvent(pVal);
            // Progress bar events name no form, so the SBO form adapters get them without a
            // CurrentForm.
            EachSboForm(x => x.EventProgressBar(e));
            Each(x => x.EventProgressBar(e));
            bubbleEvent = e.BubbleEvent;
        }

        private static void OnWidgetEvent(ref WidgetData pWidgetData, out bool bubbleEvent)
        {
            var e = new B1WidgetEvent(pWidgetData);
            // The module form handlers read the widget's form: a widget without an open form is not routed.
            if (e.B1Form != null)
            {
                Guard(() => ModuleFormAdapterExFormController.EventWidgetForSboFunctions(e, SboAssembly));
                Route(e.B1Form, x => x.EventWidget(e), x => x.EventWidget(e));
            }
            bubbleEvent = e.BubbleEvent;
        }

        private static void OnStatusBarEvent(string text, BoStatusBarMessageType messageType)
        {
            EachSboForm(x => x.EventStatusBar(text, messageType));
            Each(x => x.EventStatusBar(text, messageType));
        }

        private static void OnAppEvent(BoAppEventTypes eventType)
        {
            switch (eventType)
            {
                case BoAppEventTypes.aet_ShutDown:
                    // A full shutdown keeps the menu items. Every case here ends in Shutdown,
                    // which sets Stopped and releases Run.
                    Shutdown(true);
                    break;
                case BoAppEventTypes.aet_CompanyChanged:
                case BoAppEventTypes.aet_ServerTerminition:
                    // A company change or server termination removes the modules' menu items
                    // before they shut down.
                    Shutdown(false);
                    break;
                case BoAppEventTypes.aet_LanguageChanged:
                    // LanguageIdentifier follows CurrentRunningLanguage, so cached form file names
                    // switch to the new language before the modules redo their language setup.
                    CurrentRunningLanguage = _application.Language;
                    Each(x =>
                    {
                        x.SetupLanguageAutomatically(x);
                        x.SetupLanguage();
                    });
                    break;
            }
        }

        /// <summary>
        /// RELOAD on a form marked dead (after the action): runs the form type's reload action, then closes the dead form.
        /// </summary>
        private static void ReloadDeadForm(B1ItemEvent e, B1Form form)
        {
            // Acts only after the action, and only for events the dead-form filter built at the
            // end of setup covers.
            if (e.InnerEvent.BeforeAction || !_deadFormFilter.Covers(e.EventType, e.FormTypeEx, e.InnerEvent.ItemUID))
                return;
            var deadFormAction = ModuleFormAdapterExFormController.DeadFormActions.FirstOrDefault(x => x.FormType == e.FormTypeEx);
            // A form type without a reload action is still closed.
            if (deadFormAction != null && deadFormAction.ActionOnReload != null)
                deadFormAction.ActionOnReload(form);
            form.Close();
        }

        /// <summary>
        /// A press of an item that the module lists in SetupHelpButtons for the form's type opens HelpButtonForm to the
        /// right of the item (its top a third of the popup above the item's, on screen), its indicator at the item's middle.
        /// </summary>
        private static void ShowHelpButton(ModuleAdapter module, B1ItemEvent e, B1Form form)
        {
            var help = HelpButtons[module].Where(x => x.FormType == e.FormTypeEx).SelectMany(x => x.HelpButtonItems)
                .FirstOrDefault(x => e.IsItemPressed(x.ItemUid));
            if (help == null)
                return;
            const int height = 300;
            var item = form.Items[help.ItemUid];
            // The form's frame lies left of and above its client area, where the item is placed.
            var itemLeft = form.Left + form.Width - form.ClientWidth + item.Left;
            // Example: a form at Top 50, Height 600 and ClientHeight 560 with an item at Top 20
            // gives itemTop 110; at Left 100, Width 800, ClientWidth 784 and item Left 50,
            // itemLeft is 166.
            var itemTop = form.Top + form.Height - form.ClientHeight + item.Top;
            // Continuing the example: top = max(0, 110 - 100) = 10. The clamp keeps the popup on
            // screen near the top edge and pushes the indicator further down.
            var top = Math.Max(0, itemTop - height / 3);
            // The popup opens at itemLeft + item.Width. Its indicator offset is itemTop - top +
            // item.Height / 2 - 4, so a 14-high item gives 110 - 10 + 7 - 4 = 103.
            new HelpButtonForm(form.UniqueID, help.Header, help.Message, help.MoreInformationLink, help.AdditionalSource, top,
                itemLeft + item.Width, height, itemTop - top + item.Height / 2 - 4);
        }

        private static bool IsCovered(ModuleAdapter module, BoEventTypes eventType, string formType, string itemUid)
        {
            AddonEventFilter filter;
            // A module without a filter entry is never covered, so it receives no filtered events.
            return ModuleFilters.TryGetValue(module, out filter) && filter.Covers(eventType, formType, itemUid);
        }

        /// <summary>
        /// Gives the event to SBO's own module forms (CurrentForm set to the event's form first), then to the modules.
        /// </summary>
        private static void Route(B1Form form, Action<ModuleFormAdapter> onForm, Action<ModuleAdapter> onModule, Func<ModuleAdapter, bool> covers = null)
        {
            EachSboForm(x =>
            {
                // CurrentForm is set before each call, so each adapter reads the event's form; it
                // keeps that value after the event.
                x.CurrentForm = form;
                onForm(x);
            });
            Each(onModule, covers);
        }

        private static void EachSboForm(Action<ModuleFormAdapter> action)
        {
            // SboForms holds the forms registered in Start; each gets its own Guard, so one
            // adapter's exception does not stop the next.
            foreach (var form in SboForms)
                Guard(() => action(form));
        }
    }
}
