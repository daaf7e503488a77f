namespace SBO.UI.HostedForm
{
    /// <summary>
    /// How a hosted .NET control is placed in its form.
    /// </summary>
    public enum DotNetUserControlPlacementType
    {
        /// <summary>Fills the form's client area.</summary>
        Docked,

        /// <summary>Keeps the margins Left, Top, Right and Bottom to the edges of the client area.</summary>
        FreePlacement
    }
}
