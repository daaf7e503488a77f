/*
 * Manages option flag files: small text files whose presence or text switches a behaviour on. An
 * instance is bound to one FileType, which fixes the file name, and to a user root and an add-on
 * root. Each FileLocation picks one of those roots or a fixed subfolder of one. Every public
 * method builds its path through GetFilePath, and the read methods check the locations in the
 * order given, so the caller's order decides which location wins.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Globalization;

namespace RendaTo.Control
{
    /// <summary>
    /// Each value maps to one fixed file name in GetFilePath. A value added here also needs a case
    /// there, or GetFilePath throws for it.
    /// </summary>
    public enum FileType
    {
        UseAdoNet,
        OverrideProcessMonitor,
        SuppressUnableToCast,
        DiApiConnectMethod,
        ExtendedLogStartup,
        ExtendedLogBusinessLogic,
        CreateDmpOnRecordsetException
    }

    /// <summary>
    /// UserFolder and AddOnFolder are the two roots themselves. The other values are fixed
    /// subfolders of those roots, resolved in GetLocationFolder.
    /// </summary>
    public enum FileLocation
    {
        UserFolder,
        AddOnFolder,
        UserEventlogFolder,
        UserCachedDataFolder,
        AddonDocumentationFolder,
        AddonResourceFolder
    }
    
    public class FileOptionController
    {
        private readonly FileType _fileType;
        private readonly string _userPath;
        private readonly string _addonPath;

        private const string UseAdoNet = "USE_ADO.txt";
        private const string OverrideProcessMonitor = "OVERRIDE_PROCESS_MONITOR.txt";
        private const string DiApiConnectMethod = "DI_API_CONNECT_METHOD.txt";
        private const string EnableExtendedStartupLogging = "ENABLE_EXTENDED_STARTUP_LOGGING.txt";
        private const string EnableExtendedBusinessLogicLogging = "ENABLE_EXTENDED_BUSINESSLOGIC_LOGGING.txt";
        private const string SuppressUnableToCast = "SUPPRESS_UNABLE_TO_CAST.txt";
        private const string CreateDmpOnRecordsetException = "CREATE_DMP_ON_RECORDSET_EXCEPTION.txt";

        public FileOptionController(FileType fileType, string userPath, string addonPath)
        {
            this._fileType = fileType;
            this._userPath = userPath;
            this._addonPath = addonPath;
        }

        /// <summary>
        /// Returns true at the first location whose file exists; an empty argument list gives
        /// false. An exception shows a message box and also yields false, so false cannot tell
        /// absence from an error.
        /// </summary>
        public bool IsFilePresent(params FileLocation[] locations)
        {
            try
            {
                foreach (var location in locations)
                {
                    var filePath = GetFilePath(location);

                    if (File.Exists(filePath))
                        return true;
                }

                return false;
            }
            catch (Exception e)
            {
                MessageBox.Show("Could not check file option present - Exception: " + e);
                return false;
            }
        }
        
        /// <summary>
        /// Returns the whole text of the first existing file, read as UTF-8, or null when none
        /// exists. An exception stops the search: it is shown to the user and null is returned
        /// without trying later locations.
        /// </summary>
        public string GetFileContentAsString(params FileLocation[] locations)
        {
            foreach (var location in locations)
            {
                var filePath = string.Empty;
                try
                {
                    filePath = GetFilePath(location);

                    if (!File.Exists(filePath))
                        continue;

                    return File.ReadAllText(filePath, Encoding.UTF8);
                }
                catch (Exception e)
                {
                    MessageBox.Show("Could not get file content from file: '" + filePath + "' - Exception: " + e);
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Only the first existing file is considered. If its text is empty or not a plain number,
        /// null is returned even when a later location holds a valid value.
        /// </summary>
        public int? GetFileContentAsInteger(params FileLocation[] locations)
        {
            var filePath = string.Empty;
            foreach (var location in locations)
            {
                try
                {
                    filePath = GetFilePath(location);

                    if (!File.Exists(filePath))
                        continue;

                    var fileContent = File.ReadAllText(filePath, Encoding.UTF8);

                    if (string.IsNullOrEmpty(fileContent))
                        return null;

                    // NumberStyles.None accepts digits only. So "2" gives 2, while " 2", "-1" or
                    // "2" followed by a newline give null, and so do values above int.MaxValue.
                    if (int.TryParse(fileContent, NumberStyles.None, CultureInfo.InvariantCulture, out var result))
                        return result;

                    return null;
                }
                catch (Exception e)
                {
                    MessageBox.Show("Could not get file content from file: '" + filePath + "' - Exception: " + e);
                    return null;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Writes content to the file, or writes an empty file when content is null, replacing any
        /// existing file. The folder is not created, so a missing folder makes StreamWriter throw,
        /// and nothing here catches that exception.
        /// </summary>
        public void CreateFile(FileLocation location, string content = null)
        {
            if (content == null)
                content = string.Empty;

            var path = GetFilePath(location);

            switch (location)
            {
                case FileLocation.UserFolder:
                case FileLocation.AddOnFolder:
                case FileLocation.UserEventlogFolder:
                case FileLocation.UserCachedDataFolder:
                case FileLocation.AddonDocumentationFolder:
                case FileLocation.AddonResourceFolder:
                    using (StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8))
                    {
                        writer.Write(content);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("location");
            }
        }
        
        /// <summary>
        /// File.Delete does nothing when the file is absent, so switching off an option that is
        /// already off raises no error.
        /// </summary>
        public void DeleteFile(FileLocation location)
        {
            var path = GetFilePath(location);

            switch (location)
            {
                case FileLocation.UserFolder:
                case FileLocation.AddOnFolder:
                case FileLocation.UserEventlogFolder:
                case FileLocation.UserCachedDataFolder:
                case FileLocation.AddonDocumentationFolder:
                case FileLocation.AddonResourceFolder:
                    File.Delete(path);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("location");
            }
        }

        public FileType GetFileType()
        {
            return this._fileType;
        }

        /// <summary>
        /// Example: userPath "C:\U", with type UseAdoNet and location UserEventlogFolder, gives
        /// "C:\U\Eventlogs\USE_ADO.txt".
        /// </summary>
        private string GetFilePath(FileLocation location)
        {
            string locationFolder = GetLocationFolder(location);

            switch (_fileType)
            {
                case FileType.UseAdoNet:
                    return locationFolder + @"\" + UseAdoNet;
                case FileType.DiApiConnectMethod:
                    return locationFolder + @"\" + DiApiConnectMethod;
                case FileType.OverrideProcessMonitor:
                    return locationFolder + @"\" + OverrideProcessMonitor;
                case FileType.ExtendedLogStartup:
                    return locationFolder + @"\" + EnableExtendedStartupLogging;
                case FileType.ExtendedLogBusinessLogic:
                    return locationFolder + @"\" + EnableExtendedBusinessLogicLogging;
                case FileType.SuppressUnableToCast:
                    return locationFolder + @"\" + SuppressUnableToCast;
                case FileType.CreateDmpOnRecordsetException:
                    return locationFolder + @"\" + CreateDmpOnRecordsetException;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private string GetLocationFolder(FileLocation location)
        {
            switch (location)
            {
                case FileLocation.UserFolder:
                    return _userPath;
                case FileLocation.UserEventlogFolder:
                    return _userPath + System.IO.Path.DirectorySeparatorChar + "Eventlogs";
                case FileLocation.UserCachedDataFolder:
                    return _userPath + System.IO.Path.DirectorySeparatorChar + "CachedData";
                case FileLocation.AddonDocumentationFolder:
                    return _addonPath + System.IO.Path.DirectorySeparatorChar + "DocumentationFolder"; 
                case FileLocation.AddonResourceFolder:
                    return _addonPath + System.IO.Path.DirectorySeparatorChar + "ResourceFolder"; 
                case FileLocation.AddOnFolder:
                    return _addonPath;
                default:
                    throw new ArgumentOutOfRangeException("location");
            }
        }
    }
}
