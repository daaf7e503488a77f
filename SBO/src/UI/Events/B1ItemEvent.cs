using SAPbouiCOM;

namespace SBO.UI.Events
{
    /// <summary>
    /// An item event of the client (a form or one of its items), with helpers for the common questions.
    /// </summary>
    public class B1ItemEvent
    {
        public B1ItemEvent(string formUid, ItemEvent pVal)
        {
            FormUID = formUid;
            InnerEvent = pVal;
            BubbleEvent = true;
        }

        /// <summary>
        /// The event as the client handed it.
        /// </summary>
        public ItemEvent InnerEvent { get; private set; }

        /// <summary>
        /// Set to false before the action to stop the client from carrying it out.
        /// </summary>
        public bool BubbleEvent { get; set; }

        public string FormUID { get; private set; }

        public string FormTypeEx { get { return InnerEvent.FormTypeEx; } }

        public BoEventTypes EventType { get { return InnerEvent.EventType; } }

        public int Row { get { return InnerEvent.Row; } }

        /// <summary>
        /// True after the form was unloaded (et_FORM_UNLOAD after the action), the last event a form gets.
        /// </summary>
        public bool IsFormClosed()
        {
            return EventType == BoEventTypes.et_FORM_UNLOAD && !InnerEvent.BeforeAction;
        }

        /// <summary>
        /// True after the given form was resized (et_FORM_RESIZE after the action); minimising does not count.
        /// </summary>
        public bool IsFormResized(B1Form form)
        {
            return EventType == BoEventTypes.et_FORM_RESIZE && !InnerEvent.BeforeAction && FormUID == form.UniqueID
                   && form.State != BoFormStateEnum.fs_Minimized;
        }

        /// <summary>
        /// True for a double click on the item in the given phase.
        /// </summary>
        public bool IsDoubleClick(string itemUid, EventState state)
        {
            return Is(BoEventTypes.et_DOUBLE_CLICK, itemUid, state);
        }

        /// <summary>
        /// True when the item is pressed, before the client acts, so that BubbleEvent = false still stops it.
        /// </summary>
        public bool IsItemPressed(string itemUid)
        {
            return Is(BoEventTypes.et_ITEM_PRESSED, itemUid, EventState.BeforeAction);
        }

        /// <summary>
        /// True when the item is pressed in the given phase while the form is in the given mode.
        /// </summary>
        public bool IsItemPressed(string itemUid, BoFormMode mode, EventState state)
        {
            return Is(BoEventTypes.et_ITEM_PRESSED, itemUid, state) && InnerEvent.FormMode == (int)mode;
        }

        private bool Is(BoEventTypes type, string itemUid, EventState state)
        {
            return EventType == type && InnerEvent.ItemUID == itemUid && InnerEvent.BeforeAction == (state == EventState.BeforeAction);
        }
    }
}
