using SBO.AddonLogic;

namespace SBO.UI.Utilities
{
    /// <summary>
    /// Loads and saves the remembered values of a form's items. A null or empty collection loads and saves nothing,
    /// and no collection can hold items yet, so no values are stored.
    /// </summary>
    internal class LastValueController
    {
        internal void LoadLastValues(ModuleFormAdapterEx form, LastValueItemCollection items)
        {
        }

        internal void SaveLastValues(ModuleFormAdapterEx form, LastValueItemCollection items)
        {
        }
    }
}
