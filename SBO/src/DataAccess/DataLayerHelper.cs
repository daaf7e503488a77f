using SBO.DataAccess.DI;

namespace SBO.DataAccess
{
    /// <summary>
    /// Picks the data layer to read single values with.
    /// </summary>
    public static class DataLayerHelper
    {
        /// <summary>
        /// The DI API layer: the add-on reaches the company database only through the DI API connection.
        /// </summary>
        public static DiDataLayer GetBestPossibleDataLayerInstance()
        {
            return new DiDataLayer();
        }
    }
}
