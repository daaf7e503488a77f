using System;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// The edges of a form an item keeps its distance to when the form is resized.
    /// </summary>
    [Flags]
    public enum B1AnchorStyles
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8
    }
}
