/*
 * Fills a module's form collection with one adapter for each concrete ModuleFormAdapter subclass
 * found in an assembly, constructing each adapter with the shared AddonData.
 */
using System;
using System.Linq;
using System.Reflection;

namespace SBO.AddonLogic.Control
{
    public static class ModuleFormAdapterController
    {
        /// <summary>
        /// Creates one instance of every concrete ModuleFormAdapter in the module's assembly (public ctor taking AddonData).
        /// </summary>
        public static void FindAndRegisterIModuleForms(IModule module, ModuleFormCollection moduleForms, AddonData addonData)
        {
            FindAndRegisterForms(module.GetType().Assembly, moduleForms, addonData);
        }

        internal static void FindAndRegisterForms(Assembly assembly, ModuleFormCollection moduleForms, AddonData addonData)
        {
            foreach (var type in assembly.GetTypes().Where(x => x.IsSubclassOf(typeof(ModuleFormAdapter)) && !x.IsAbstract))
            {
                // Adapters are matched by exact runtime type, so a second call with the same
                // assembly creates no duplicate adapters.
                if (moduleForms.All(x => x.GetType() != type))
                    moduleForms.Add((ModuleFormAdapter)Activator.CreateInstance(type, addonData));
            }
        }
    }
}
