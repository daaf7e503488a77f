namespace SBO.DI
{
    /// <summary>
    /// Holds the DI API company the add-on works with.
    /// </summary>
    public static class Connection
    {
        public static SAPbobsCOM.Company SboCompany { get; private set; }

        /// <summary>
        /// Stores an already connected company.
        /// </summary>
        public static void Connect(SAPbobsCOM.Company company)
        {
            SboCompany = company;
        }
    }
}
