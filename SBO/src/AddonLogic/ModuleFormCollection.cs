using System.Collections.Generic;

namespace SBO.AddonLogic
{
    /// <summary>
    /// The module forms of one module, in registration order.
    /// </summary>
    public class ModuleFormCollection : List<ModuleFormAdapter>
    {
    }
}
