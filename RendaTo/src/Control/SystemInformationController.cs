/*
 * Reads installation facts from the local machine: an add-on's install folder from the registry,
 * and product version strings from executables. GetAddonVersion uses GetAddonLocation to find the
 * add-on's executable, while the host version methods look only at fixed install paths. Each
 * lookup returns an empty string when the key or file is not there.
 */
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;


namespace RendaTo.Control
{
    public class SystemInformationController
    {
        public string GetAddonLocation(string addonName)
        {        
            // WOW6432Node is the 32-bit view of HKEY_LOCAL_MACHINE\SOFTWARE on 64-bit Windows.
            string addonKeyPath = $@"SOFTWARE\WOW6432Node\SAP\Addon\{addonName}";
            GetLocation(addonKeyPath, out var location);
            return location;
        }

        /// <summary>
        /// GetAddonLocation reads only the out value, which is set to an empty string when the key
        /// is missing.
        /// </summary>
        private bool GetLocation(string key, out string addonLocation)
        {
            using (RegistryKey addonKey = Registry.LocalMachine.OpenSubKey(key))
            {
                if (addonKey != null)
                {
                    addonLocation = addonKey.GetValue(@"InstallPath").ToString();
                    return true;
                }
            }

            addonLocation = string.Empty;
            return false;
        }

        public string GetAddonVersion(string addonName)
        {
            var version = string.Empty;

            if (!string.IsNullOrWhiteSpace(addonName))
            {
                var addonLocation = GetAddonLocation(addonName);
                // The executable must carry the add-on's name: add-on "Tool" installed in
                // "D:\Apps" gives "D:\Apps\Tool.exe".
                var exePath = $@"{addonLocation}\{addonName}.exe";

                if (File.Exists(exePath))
                {
                    FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(exePath);
                    version = myFileVersionInfo.ProductVersion;
                }
            }

            return version;
        }

        public string GetSapVersionX86()
        {
            var version = string.Empty;
            string sapVersionFilePath = @"C:\Program Files (x86)\SAP\SAP Business One\SAP Business One.exe";

            if (File.Exists(sapVersionFilePath))
            {
                FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(sapVersionFilePath);
                version = myFileVersionInfo.ProductVersion;
            }

            return version;
        }
        
        /// <summary>
        /// Works like GetSapVersionX86 but reads the 64-bit Program Files folder. Both methods
        /// return a value when both clients are installed.
        /// </summary>
        public string GetSapVersionX64()
        {
            var version = string.Empty;
            string sapVersionFilePath = @"C:\Program Files\SAP\SAP Business One\SAP Business One.exe";

            if (File.Exists(sapVersionFilePath))
            {
                FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(sapVersionFilePath);
                version = myFileVersionInfo.ProductVersion;
            }

            return version;
        }
    }
}
