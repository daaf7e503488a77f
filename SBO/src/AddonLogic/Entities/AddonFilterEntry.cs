using SAPbouiCOM;
using SBO.UI;

namespace SBO.AddonLogic.Entities
{
    /// <summary>
    /// One subscription: an event type on a form type (empty = every form), optionally on one item only.
    /// </summary>
    public class AddonFilterEntry
    {
        public AddonFilterEntry(BoEventTypes eventType, string formType)
        {
            EventType = eventType;
            FormType = formType;
        }

        public AddonFilterEntry(B1EventTypes eventType, string formType) : this((BoEventTypes)eventType, formType)
        {
        }

        public BoEventTypes EventType { get; private set; }

        public string FormType { get; private set; }

        /// <summary>
        /// Null covers every item of the form.
        /// </summary>
        public string ItemUid { get; internal set; }

        internal bool Covers(BoEventTypes eventType, string formType, string itemUid)
        {
            return EventType == eventType && (string.IsNullOrEmpty(FormType) || FormType == formType)
                   && (ItemUid == null || ItemUid == itemUid);
        }
    }
}
