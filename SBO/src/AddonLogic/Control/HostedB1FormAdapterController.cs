/*
 * FindAndRegisterHostedB1Forms adds the concrete DotNetForm subclasses of a module's assembly to
 * one static list shared by every module. EventItem then forwards only after-action events of
 * forms whose runtime type is on that list. Registration must come first, because until a type is
 * listed, EventItem ignores its forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using SBO.UI;
using SBO.UI.Events;

namespace SBO.AddonLogic.Control
{
    /// <summary>
    /// Registers a module's hosted forms (DotNetForm classes) and passes their form's resize, activate and close on to them.
    /// </summary>
    public static class HostedB1FormAdapterController
    {
        private static readonly List<Type> HostedFormTypes = new List<Type>();

        public static void FindAndRegisterHostedB1Forms(IModule module, AddonData addonData)
        {
            // A type that is already listed is skipped, so registering the same assembly twice
            // adds nothing.
            HostedFormTypes.AddRange(module.GetType().Assembly.GetTypes()
                .Where(x => x.IsSubclassOf(typeof(DotNetForm)) && !x.IsAbstract && !HostedFormTypes.Contains(x)));
        }

        internal static void EventItem(B1ItemEvent pVal)
        {
            if (pVal.InnerEvent.BeforeAction || HostedFormTypes.Count == 0)
                return;
            var form = DotNetForm.GetFormsByUniqueId(pVal.FormUID);
            if (form == null || !HostedFormTypes.Contains(form.GetType()))
                return;
            if (pVal.EventType == BoEventTypes.et_FORM_RESIZE)
                form.Resized();
            else if (pVal.EventType == BoEventTypes.et_FORM_ACTIVATE)
                form.Active();
            else if (pVal.EventType == BoEventTypes.et_FORM_CLOSE)
                DotNetForm.FormClosed(pVal.FormUID);
        }
    }
}
