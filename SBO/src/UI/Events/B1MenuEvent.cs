using SAPbouiCOM;

namespace SBO.UI.Events
{
    /// <summary>
    /// A menu event of the client.
    /// </summary>
    public class B1MenuEvent
    {
        public B1MenuEvent(MenuEvent pVal)
        {
            InnerEvent = pVal;
            BubbleEvent = true;
        }

        public MenuEvent InnerEvent { get; private set; }

        /// <summary>
        /// Set to false before the action to stop the client from carrying it out.
        /// </summary>
        public bool BubbleEvent { get; set; }
    }
}
