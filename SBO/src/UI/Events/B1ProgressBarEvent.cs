using SAPbouiCOM;

namespace SBO.UI.Events
{
    /// <summary>
    /// A progress bar event of the client.
    /// </summary>
    public class B1ProgressBarEvent
    {
        public B1ProgressBarEvent(ProgressBarEvent pVal)
        {
            InnerEvent = pVal;
            BubbleEvent = true;
        }

        public ProgressBarEvent InnerEvent { get; private set; }

        /// <summary>
        /// Set to false before the action to stop the client from carrying it out.
        /// </summary>
        public bool BubbleEvent { get; set; }
    }
}
