/*
 * Data-contract record for a customer: address, city, country id, details, numeric Id, name,
 * parent customer id, a SAP database number, a SAP id and zip code. The parameterless constructor
 * leaves every value at its default. CountryId, ParentCustomerId and SapDatabase are nullable
 * ints, so a missing value arrives as null rather than 0.
 */
using System.Runtime.Serialization;

namespace SBO.AddonLogic.Model
{
    [DataContract]
    internal class PortalCustomerResponseDto
    {
        [DataMember]
        public string Address { get; set; }
        [DataMember]
        public string City { get; set; }
        /// <summary>
        /// Nullable, so a customer with no country keeps null here instead of 0.
        /// </summary>
        [DataMember]
        public int? CountryId { get; set; }
        [DataMember]
        public string Details { get; set; }
        /// <summary>
        /// Id of the customer
        /// </summary>
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int? ParentCustomerId { get; set; }
        [DataMember]
        public int? SapDatabase { get; set; }
        [DataMember]
        public string SapId { get; set; }
        [DataMember]
        public string ZipCode { get; set; }

        public PortalCustomerResponseDto(string address, string city, int? countryId, string details, int id, string name, int? parentCustomerId, int? sapDatabase, string sapId, string zipCode)
        {
            Address = address;
            City = city;
            CountryId = countryId;
            Details = details;
            Id = id;
            Name = name;
            ParentCustomerId = parentCustomerId;
            SapDatabase = sapDatabase;
            SapId = sapId;
            ZipCode = zipCode;
        }

        public PortalCustomerResponseDto()
        {
        }
    }
}
