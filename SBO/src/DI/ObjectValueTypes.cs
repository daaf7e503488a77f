namespace SBO.DI
{
    /// <summary>
    /// Kinds of codes that B1Recordset.GetNameFromValue turns into display names.
    /// </summary>
    public enum ObjectValueTypes
    {
        BusinesspartnerType,
        BusinesspartnerGroup,
        SalesEmployee,
        ShippingType,
        Indicator,
        Project
    }
}
