using System;

namespace SBO
{
    /// <summary>
    /// Marks a collection property that is filled with the rows of a line table whose column
    /// linesUid equals the header's column headerUid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class B1SubTableAttribute : Attribute
    {
        public B1SubTableAttribute(string tableUid, string headerUid, string linesUid)
        {
            Uid = tableUid;
            HeaderPropertyUidToMatch = headerUid;
            LinesPropertyUidToMatch = linesUid;
        }

        public string Uid { get; private set; }

        public string HeaderPropertyUidToMatch { get; private set; }

        public string LinesPropertyUidToMatch { get; private set; }
    }
}
