using SAPbouiCOM;
using SBO.UI.Events;

namespace SBO.AddonLogic.Extensions
{
    internal static class B1ItemEventExtensions
    {
        /// <summary>
        /// True for the form-load event after the action only, so a system form is wrapped once and exists by then.
        /// </summary>
        internal static bool IsFormLoading(this B1ItemEvent pVal)
        {
            return pVal.EventType == BoEventTypes.et_FORM_LOAD && !pVal.InnerEvent.BeforeAction;
        }
    }
}
