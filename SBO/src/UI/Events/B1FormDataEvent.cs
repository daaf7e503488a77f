using SAPbouiCOM;

namespace SBO.UI.Events
{
    /// <summary>
    /// A form data event of the client (a record of a form's business object is loaded, added, updated or deleted).
    /// </summary>
    public class B1FormDataEvent
    {
        public B1FormDataEvent(BusinessObjectInfo info)
        {
            InnerEvent = info;
            BubbleEvent = true;
        }

        public BusinessObjectInfo InnerEvent { get; private set; }

        /// <summary>
        /// Set to false before the action to stop the client from carrying it out.
        /// </summary>
        public bool BubbleEvent { get; set; }

        public string FormUid { get { return InnerEvent.FormUID; } }

        public string FormTypeEx { get { return InnerEvent.FormTypeEx; } }
    }
}
