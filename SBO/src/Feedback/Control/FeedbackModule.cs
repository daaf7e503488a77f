namespace SBO.Feedback.Control
{
    /// <summary>
    /// Feedback a module reports through ModuleAdapter.ReportFeedback (null: the module has none).
    /// </summary>
    public class FeedbackModule
    {
    }
}
