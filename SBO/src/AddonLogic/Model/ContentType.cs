namespace SBO.AddonLogic.Model
{
    /// <summary>
    /// What the web browser window shows: a URL, an embedded YouTube video (help sidebar, small or medium) or raw HTML.
    /// </summary>
    public enum ContentType
    {
        Url,
        EmbeddedHelpSidebarYouTubeVideo,
        EmbeddedYouTubeVideoSmall,
        EmbeddedYouTubeVideoMedium,
        RawHtml
    }
}
