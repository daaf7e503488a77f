using System;

namespace SBOLicense.Model
{
    /// <summary>
    /// Zusatzdaten einer Lizenz (ADDITIONALDATA), z. B. der Wartungszeitraum.
    /// </summary>
    public class AdditionalData
    {
        /// <summary>
        /// Beginn des Wartungszeitraums.
        /// </summary>
        public DateTime MaintenanceFrom { get; set; }

        /// <summary>
        /// Ende des Wartungszeitraums.
        /// </summary>
        public DateTime MaintenanceTo { get; set; }
    }
}
