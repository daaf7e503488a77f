namespace SBO.Businesslogic
{
    /// <summary>
    /// The database column behind a form item.
    /// </summary>
    public class DatabaseFieldInformation
    {
        public DatabaseFieldInformation(string tableName, string fieldName)
        {
            TableName = tableName;
            FieldName = fieldName;
        }

        public string TableName { get; private set; }

        public string FieldName { get; private set; }
    }
}
