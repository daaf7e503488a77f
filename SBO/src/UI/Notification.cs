using SAPbouiCOM;

namespace SBO.UI
{
    /// <summary>
    /// Shows messages in the status bar of the Business One client.
    /// </summary>
    public static class Notification
    {
        /// <summary>
        /// Shows a warning in the status bar.
        /// </summary>
        public static void StatusbarWarning(string text)
        {
            SetText(text, BoStatusBarMessageType.smt_Warning);
        }

        /// <summary>
        /// Shows an error in the status bar.
        /// </summary>
        public static void StatusbarError(string text)
        {
            SetText(text, BoStatusBarMessageType.smt_Error);
        }

        /// <summary>
        /// Shows a success message in the status bar.
        /// </summary>
        public static void StatusbarSuccess(string text)
        {
            SetText(text, BoStatusBarMessageType.smt_Success);
        }

        private static void SetText(string text, BoStatusBarMessageType type)
        {
            Connection.SboApplication.StatusBar.SetText(text, BoMessageTime.bmt_Short, type);
        }
    }
}
