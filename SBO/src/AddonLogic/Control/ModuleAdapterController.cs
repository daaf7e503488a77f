using System.Globalization;
using System.Linq;
using System.Reflection;

namespace SBO.AddonLogic.Control
{
    public static class ModuleAdapterController
    {
        /// <summary>
        /// Sets Culture on the module's resource classes (static ResourceManager and Culture, as generated for .resx files)
        /// to the client's language, e.g. ln_Danish gives "da"; a language without a neutral culture gives the invariant one.
        /// </summary>
        public static void FindAndApplyLanguages(IModule module)
        {
            var languageName = Addon.CurrentRunningLanguage.ToString().Replace("ln_", string.Empty);
            var culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(x => x.EnglishName == languageName)
                          ?? CultureInfo.InvariantCulture;
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var type in module.GetType().Assembly.GetTypes())
            {
                var property = type.GetProperty("Culture", flags, null, typeof(CultureInfo), new System.Type[0], null);
                if (property != null && property.CanWrite && type.GetProperty("ResourceManager", flags) != null)
                    property.SetValue(null, culture, null);
            }
        }
    }
}
