using SAPbouiCOM;

namespace SBO.UI.Events
{
    /// <summary>
    /// A right click of the client on a form or one of its items.
    /// </summary>
    public class B1RightClickEvent
    {
        public B1RightClickEvent(ContextMenuInfo info)
        {
            InnerEvent = info;
            BubbleEvent = true;
        }

        public ContextMenuInfo InnerEvent { get; private set; }

        /// <summary>
        /// Set to false before the action to stop the client from showing its context menu.
        /// </summary>
        public bool BubbleEvent { get; set; }

        public string FormUid { get { return InnerEvent.FormUID; } }
    }
}
