/*
 * Carries startup details: localization, database, add-on version, the SAP version as a raw number
 * and as a major-version enum, user name and installation id. The add-on version and both SAP
 * version values can still be set from inside the assembly after construction, while the rest are
 * fixed by the constructor. Either SAP version value may be null.
 */
namespace SBO.AddonLogic.Model
{
    public class CachedStartupInformation
    {
        public string Localization { get; private set; }
        public string Database { get; private set; }
        public string AddonVersion { get; internal set; }
        public int? SapVersionRaw { get; internal set; }
        public SBO.Enviroment.SboVersionMajor? SapVersionMajor { get; internal set; }
        public string UserName { get; private set; }
        public string InstallationId { get; private set; }

        public CachedStartupInformation(string localization, string database, string addonVersion, int? sapVersionRaw, SBO.Enviroment.SboVersionMajor? sapVersionMajor, string userName, string installationId)
        {
            Localization = localization;
            Database = database;
            AddonVersion = addonVersion;
            SapVersionRaw = sapVersionRaw;
            SapVersionMajor = sapVersionMajor;
            UserName = userName;
            InstallationId = installationId;
        }
    }
}
