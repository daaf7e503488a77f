namespace SBO.DI
{
    /// <summary>
    /// The attribute family read from mapped properties: Field for B1Recordset, Column for the older B1XmlRecordset.
    /// Both read <see cref="B1FieldAttribute"/> and differ in the <see cref="B1ValueType"/> family they produce.
    /// </summary>
    internal enum B1PropertyIdentifierType
    {
        Field,
        Column
    }
}
