namespace SBO.Enviroment
{
    /// <summary>
    /// Major release of SAP Business One; the value is the raw version divided by 10000 (930230 = 9.3, 1000190 = 10.0).
    /// </summary>
    public enum SboVersionMajor
    {
        Sbo88 = 88,
        Sbo90 = 90,
        Sbo91 = 91,
        Sbo92 = 92,
        Sbo93 = 93,
        Sbo100 = 100
    }
}
