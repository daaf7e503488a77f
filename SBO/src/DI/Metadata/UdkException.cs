using System;

namespace SBO.DI.Metadata
{
    /// <summary>
    /// Adding or removing a user-defined key failed; the message carries the DI API error.
    /// </summary>
    public class UdkException : Exception
    {
        public UdkException(string message, string keyName, string tableName, string fields, bool unique, string lastError)
            : base(string.Format("{0}: {1} on {2} ({3}, unique: {4}) ({5})", message, keyName, tableName, fields, unique, lastError))
        {
        }

        public UdkException(string message, string tableName, string keyNameOrId, string lastError)
            : base(string.Format("{0}: {1} on {2} ({3})", message, keyNameOrId, tableName, lastError))
        {
        }
    }
}
