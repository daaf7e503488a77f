using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using SBO.AddonLogic.Entities;
using SBO.UI;

namespace SBO.AddonLogic
{
    /// <summary>
    /// The events a module subscribes to. Item, form data and right-click events reach a module only when its filter
    /// covers them; the extended forms of the module's assembly are added to it at the start.
    /// </summary>
    public class AddonEventFilter
    {
        internal readonly List<AddonFilterEntry> Entries = new List<AddonFilterEntry>();

        public void Add(AddonFilterEntry entry)
        {
            Entries.Add(entry);
        }

        public void Add(B1EventTypes eventType, B1EventFilterForm form)
        {
            if (form.Items == null || form.Items.Length == 0)
                Entries.Add(new AddonFilterEntry(eventType, form.FormType));
            else
                Entries.AddRange(form.Items.Select(x => new AddonFilterEntry(eventType, form.FormType) { ItemUid = x.ItemUid }));
        }

        internal bool Covers(BoEventTypes eventType, string formType, string itemUid)
        {
            return Entries.Any(x => x.Covers(eventType, formType, itemUid));
        }
    }
}
