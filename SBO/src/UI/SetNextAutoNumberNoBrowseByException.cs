using System;

namespace SBO.UI
{
    /// <summary>
    /// Thrown when SetNextAutoNumber is called on a form without a browse-by item.
    /// </summary>
    public class SetNextAutoNumberNoBrowseByException : Exception
    {
        public SetNextAutoNumberNoBrowseByException()
            : base("SetNextAutoNumber needs a form with a browse-by item (DataBrowser.BrowseBy)")
        {
        }
    }
}
