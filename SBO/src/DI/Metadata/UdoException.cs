using System;

namespace SBO.DI.Metadata
{
    /// <summary>
    /// Adding, updating or removing a user-defined object failed; the message carries the DI API error.
    /// </summary>
    public class UdoException : Exception
    {
        public UdoException(string message, string udoCode, string lastError)
            : base(string.Format("{0}: {1} ({2})", message, udoCode, lastError))
        {
        }
    }
}
