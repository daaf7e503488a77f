namespace SBO.Logging
{
    /// <summary>
    /// Severity of an event log entry; the name is written as the entry's Type.
    /// </summary>
    public enum LogEntryType
    {
        Information,
        Warning,
        Error
    }
}
