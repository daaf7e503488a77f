using SBO.AddonLogic;

namespace SBO.UI.SystemForms
{
    /// <summary>
    /// Base of an extended form that wraps a system form of the client. The controller creates the instance (public
    /// parameterless constructor) when a form of the type in the B1Form attribute loads and hands it the loaded form.
    /// </summary>
    public abstract class ModuleFormSystemForm : ModuleFormAdapterEx
    {
        protected ModuleFormSystemForm() : base(null)
        {
        }

        /// <summary>
        /// Takes over the existing client form.
        /// </summary>
        internal void ReinflateFromExistingForm(B1Form form)
        {
            InnerForm = form.InnerForm;
            TypeEx = form.TypeEx;
            SetupFormItemCollections();
        }
    }
}
