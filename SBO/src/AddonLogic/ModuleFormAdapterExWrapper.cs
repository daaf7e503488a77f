/*
 * Pairs a form with its type, unique id, full type name and a flag for log-instance subscription;
 * Clone builds a new wrapper with the same values and the same Form reference.
 */
namespace SBO.AddonLogic
{
    /// <summary>
    /// Wrapper classe for ModuleFormAdapterEx
    /// </summary>
    internal class ModuleFormAdapterExWrapper
    {
        public string FormType { get; }
        public string UniqueId { get; }
        public ModuleFormAdapterEx Form { get; }
        public string FullTypeName { get; set; }
        public bool IsSubscribedToLogInstanceOpen { get; set; }
        public ModuleFormAdapterExWrapper(string formType, string uniqueId, ModuleFormAdapterEx form, string fullTypeName)
        {
            FormType = formType;
            UniqueId = uniqueId;
            Form = form;
            FullTypeName = fullTypeName;
        }

        public ModuleFormAdapterExWrapper Clone()
        {
            return new ModuleFormAdapterExWrapper(FormType, UniqueId, Form, FullTypeName)
            {
                IsSubscribedToLogInstanceOpen = IsSubscribedToLogInstanceOpen
            };
        }
    }
}
