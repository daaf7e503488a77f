namespace SBO.UI.Events
{
    /// <summary>
    /// An event for a form that comes from outside the client, e.g. from another add-on.
    /// </summary>
    public class ExternalEvent
    {
        public ExternalEvent(string formUid)
        {
            FormUid = formUid;
            BubbleEvent = true;
        }

        /// <summary>
        /// Starts true; a handler sets it to false to cancel the event.
        /// </summary>
        public bool BubbleEvent { get; set; }

        public string FormUid { get; private set; }
    }
}
