using SAPbouiCOM;

namespace SBO.UI
{
    /// <summary>
    /// Holds the connection to the UI API of the running Business One client.
    /// </summary>
    public static class Connection
    {
        public static SAPbouiCOM.Application SboApplication { get; private set; }

        /// <summary>
        /// Connects to the client with the connection string it passed to the add-on and stores the application.
        /// </summary>
        public static SAPbouiCOM.Application Connect(string connectionString)
        {
            SboGuiApi guiApi = new SboGuiApi();
            guiApi.Connect(connectionString);
            return SboApplication = guiApi.GetApplication(-1);
        }
    }
}
