/*
 * Records which licence agreement version a user accepted for a product. Code, User and Version
 * can be changed after construction, but ProductIdentifier is fixed by the constructor.
 */
using System;

namespace SBO.AddonLogic.Model
{
    public class EulaVersion
    {
        public EulaVersion(string code, string productIdentifier, int user, Version version)
        {
            Code = code;
            ProductIdentifier = productIdentifier;
            User = user;
            Version = version;
        }

        public string Code { get; set; }

        public string ProductIdentifier { get; private set; }

        public int User { get; set; }

        public Version Version { get; set; }
    }
}
