using System;
using System.IO;
using Microsoft.Win32;

namespace SBO.AddonLogic
{
    /// <summary>
    /// Name, id, version and folders of the running add-on. The user folder is %APPDATA%\Elderix\&lt;ProductIdentifier&gt;,
    /// the install folder the registry value InstallPath under HKLM\SOFTWARE\WOW6432Node\SAP\Addon\&lt;ProductIdentifier&gt;
    /// (the program's folder when the add-on is not installed).
    /// </summary>
    public class AddonData
    {
        public AddonData(string addonHumanName, string productIdentifier, Version addOnVersion)
        {
            AddonHumanName = addonHumanName;
            ProductIdentifier = productIdentifier;
            AddOnVersion = addOnVersion;
        }

        /// <summary>
        /// Developer switch: ignore the cached form XML and always build forms in code.
        /// </summary>
        public static bool IsXmlMode { get; set; }

        public string AddonHumanName { get; private set; }

        public string ProductIdentifier { get; private set; }

        public Version AddOnVersion { get; private set; }

        public bool ConnectedToUi { get; internal set; }

        public bool ConnectedToDi { get; internal set; }

        /// <summary>
        /// The per-user form XML cache; created when missing.
        /// </summary>
        public string GetUserCachedDataFolder()
        {
            var folder = GetUserFolder(ProductIdentifier) + "\\CachedData";
            Directory.CreateDirectory(folder);
            return folder;
        }

        internal static string GetUserFolder(string productIdentifier)
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Elderix\\" + productIdentifier;
        }

        public string GetAddonResourceFolder()
        {
            return GetInstallFolder() + "\\ResourceFolder";
        }

        internal string GetAddonDocumentationFolder()
        {
            return GetInstallFolder() + "\\DocumentationFolder";
        }

        internal string GetInstallFolder()
        {
            using (var key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\SAP\\Addon\\" + ProductIdentifier))
            {
                var path = key == null ? null : key.GetValue("InstallPath") as string;
                return string.IsNullOrEmpty(path) ? AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') : path;
            }
        }
    }
}
