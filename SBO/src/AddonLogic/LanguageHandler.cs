/*
 * Removes every ampersand from a caption when the running language is Hebrew; other captions come
 * back unchanged.
 */
using SAPbouiCOM;

namespace SBO.AddonLogic
{
    public static class LanguageHandler
    {
        public static string PrepareCaption(string caption)
        {
            if (caption.Contains("&") && Addon.CurrentRunningLanguage == BoLanguages.ln_Hebrew)
            {
                return caption.Replace("&", string.Empty);
            }

            return caption;
        }
    }
}
