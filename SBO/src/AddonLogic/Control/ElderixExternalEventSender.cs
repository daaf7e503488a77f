namespace SBO.AddonLogic.Control
{
    /// <summary>
    /// Reports events of this add-on to the companion add-on Elderix.Addon. How that add-on receives them is not part of
    /// this code, so nothing is sent.
    /// </summary>
    public static class ElderixExternalEventSender
    {
        /// <summary>
        /// Called when a form was loaded from XML.
        /// </summary>
        public static void InformEventToElderixAddonLoad(int appId, string formUid, string sboUser, string windowsUser)
        {
        }
    }
}
