namespace SBO.UI.Events
{
    /// <summary>
    /// The phase of a client event: before the client acts (cancellable through BubbleEvent) or after it.
    /// </summary>
    public enum EventState
    {
        BeforeAction,
        AfterAction
    }
}
