using SAPbouiCOM;

namespace SBO.UI.Events
{
    /// <summary>
    /// A print or print preview event of the client.
    /// </summary>
    public class B1PrintEvent
    {
        public B1PrintEvent(PrintEventInfo info)
        {
            InnerEvent = info;
            BubbleEvent = true;
        }

        public PrintEventInfo InnerEvent { get; private set; }

        /// <summary>
        /// Set to false before the action to stop the client from printing.
        /// </summary>
        public bool BubbleEvent { get; set; }
    }
}
