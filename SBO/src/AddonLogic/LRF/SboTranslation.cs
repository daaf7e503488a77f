/*
 * Holds the framework's fixed English texts as static read-only properties, each returning one
 * literal, with no state and nothing to set up before reading them. By their names the texts cover
 * remote access setup, the help window, SQL errors and single messages about history mode, XML
 * saving and a form's first load.
 */
namespace SBO.AddonLogic.LRF
{
    /// <summary>
    /// The framework's own user-visible texts (English). Getters rather than constants, so they stay translatable.
    /// </summary>
    public static class SboTranslation
    {
        /// <summary>
        /// User, Password and Role are field captions; the two CantBeEmpty texts and
        /// RemoteAccessSaved are the messages that go with them.
        /// </summary>
        public static string User { get { return "User"; } }
        public static string Password { get { return "Password"; } }
        public static string Role { get { return "Role"; } }
        public static string RemoteAccessSetup { get { return "Remote access setup"; } }
        public static string UserCantBeEmpty { get { return "User can't be empty"; } }
        public static string PasswordCantBeEmpty { get { return "Password can't be empty"; } }
        public static string RemoteAccessSaved { get { return "Remote access saved"; } }
        public static string HelpSystem { get { return "Help system"; } }
        public static string LoadingHelp { get { return "Loading help..."; } }
        public static string MoreInformation { get { return "More information"; } }
        public static string Ok { get { return "OK"; } }
        public static string SQLError { get { return "SQL error"; } }
        public static string ErrorExecutingSql { get { return "Error executing SQL"; } }
        public static string Close { get { return "Close"; } }
        /// <summary>
        /// The name spells out the whole text, so renaming the property touches every caller but
        /// never changes what the user sees.
        /// </summary>
        public static string PleaseCheckTheAboveSqlInTheQueryGeneratorOrSqlManagementStudioToLocateTheError { get { return "Please check the above SQL in the Query Generator or SQL Management Studio to locate the error"; } }
        public static string FormNotReadyForHistoryModePleaseCloseAndReopenTheForm { get { return "Form not ready for history mode. Please close and reopen the form"; } }
        public static string XmlWasNotSaved { get { return "XML was not saved"; } }
        public static string LoadingWindowForTheFirstTime { get { return "Loading window for the first time..."; } }
    }
}
