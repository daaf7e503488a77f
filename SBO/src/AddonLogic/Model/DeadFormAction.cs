/*
 * Pairs a form type string with a callback that takes a B1Form; both are set once by the
 * constructor and cannot change.
 */
using System;
using SBO.UI;

namespace SBO.AddonLogic.Model
{
    public class DeadFormAction
    {
        public string FormType { get; }
        public Action<B1Form> ActionOnReload { get; }

        public DeadFormAction(string formType, Action<B1Form> actionOnReload)
        {
            FormType = formType;
            ActionOnReload = actionOnReload;
        }
    }
}
