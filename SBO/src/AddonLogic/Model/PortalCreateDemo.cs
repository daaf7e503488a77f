/*
 * Data-contract payload for a demo request. It carries the installation number, product
 * identifier, company and contact details, address and the ids of the chosen partner and country.
 * Every member is a settable DataMember. With the parameterless constructor the strings start null
 * and the two ids start at 0, so a caller must fill them before sending.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace SBO.AddonLogic.Model
{
    [DataContract]
    internal class PortalCreateDemo
    {
        [DataMember]
        public string InstallationNumber { get; set; }
        [DataMember]
        public string ProductIdentifier { get; set; }
        [DataMember]
        public string Address { get; set; }
        [DataMember]
        public string City { get; set; }
        [DataMember]
        public string ContactName { get; set; }
        [DataMember]
        public string CompanyName { get; set; }
        [DataMember]
        public string ContactEmail { get; set; }
        /// <summary>
        /// Plain int, not nullable: an unselected partner is sent as 0 unless the caller sets it.
        /// </summary>
        [DataMember]
        public int SelectedPartnerId { get; set; }
        /// <summary>
        /// Same rule as SelectedPartnerId: 0 is what is serialized when no country id is set.
        /// </summary>
        [DataMember]
        public int SelectedCountryId { get; set; }
        [DataMember]
        public string ZipCode { get; set; }

        public PortalCreateDemo(string installationNumber, string productIdentifier, string address, string city, string contactName, string companyName, string contactEmail, int selectedPartnerId, int selectedCountryId, string zipCode)
        {
            InstallationNumber = installationNumber;
            ProductIdentifier = productIdentifier;
            Address = address;
            City = city;
            ContactName = contactName;
            CompanyName = companyName;
            ContactEmail = contactEmail;
            SelectedPartnerId = selectedPartnerId;
            SelectedCountryId = selectedCountryId;
            ZipCode = zipCode;
        }

        public PortalCreateDemo()
        {
        }
    }
}
