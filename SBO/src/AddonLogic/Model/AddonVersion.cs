/*
 * Holds an add-on's code, product identifier and version; Code can be changed after construction,
 * while the identifier and version are fixed by the constructor.
 */
using System;

namespace SBO.AddonLogic.Model
{
    public class AddonVersion
    {
        public string Code { get; set; }
        public string ProductIdentifier { get; private set; }
        public Version Version { get; private set; }

        public AddonVersion(string code, string productIdentifier, Version version)
        {
            Code = code;
            ProductIdentifier = productIdentifier;
            Version = version;
        }
    }
}
