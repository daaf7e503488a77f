namespace SBO.Enviroment
{
    /// <summary>
    /// Version of the connected SAP Business One, e.g. 1000190; set when the add-on starts.
    /// </summary>
    public static class SboVersion
    {
        public static int Raw { get; internal set; }
    }
}
