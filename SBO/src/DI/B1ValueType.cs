namespace SBO.DI
{
    /// <summary>
    /// How a mapped column is read. The first family serves B1Recordset, the second B1XmlRecordset.
    /// </summary>
    internal enum B1ValueType
    {
        String,
        UserTableAlphanumeric,
        Integer,
        UserTableInteger,
        B1Enum,
        Double,
        UserTableQuantity,
        Short,
        UserTableRemark,
        Date,
        UserTableDate,
        Time,
        Boolean,
        UserTableBoolean,

        AlphaPrimaryKey,
        AlphaFreeText,
        IntNumberPrimaryKey,
        IntNumberFreeText,
        NumberFreeText,
        Decimal,
        DateTimeFreeText,
        TimeFreeText,
        YesNo
    }
}
