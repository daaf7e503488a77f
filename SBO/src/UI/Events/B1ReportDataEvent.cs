using SAPbouiCOM;

namespace SBO.UI.Events
{
    /// <summary>
    /// A report data event of the client (data for a print layout is requested).
    /// </summary>
    public class B1ReportDataEvent
    {
        public B1ReportDataEvent(ReportDataInfo info)
        {
            InnerEvent = info;
            BubbleEvent = true;
        }

        public ReportDataInfo InnerEvent { get; private set; }

        /// <summary>
        /// Set to false before the action to stop the client from carrying it out.
        /// </summary>
        public bool BubbleEvent { get; set; }
    }
}
