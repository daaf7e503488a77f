namespace SBO.AddonLogic.Model
{
    /// <summary>
    /// How a matched known error is shown to the user.
    /// </summary>
    public enum KnownErrorType
    {
        MessageBox,
        Prompt,
        StatusbarWarning,
        Ignore
    }
}
