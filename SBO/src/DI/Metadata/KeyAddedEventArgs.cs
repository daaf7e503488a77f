/*
 * Carries the name, table and field list of a user-defined key that was added; the values are set
 * once in the constructor and are read-only afterwards.
 */
using System;

namespace SBO.DI.Metadata
{
    internal class KeyAddedEventArgs : EventArgs
    {
        public string KeyName { get; private set; }

        public string TableName { get; private set; }

        public string[] Fields { get; private set; }

        public KeyAddedEventArgs(string keyName, string tableName, string[] fields)
        {
            KeyName = keyName;
            TableName = tableName;
            Fields = fields;
        }
    }
}
