namespace SBO.DI
{
    /// <summary>
    /// The attribute family read from a mapped class: B1 for B1Recordset, Table for the older B1XmlRecordset.
    /// Both read <see cref="B1TableAttribute"/>.
    /// </summary>
    internal enum B1ClassIdentifierType
    {
        B1,
        Table
    }
}
