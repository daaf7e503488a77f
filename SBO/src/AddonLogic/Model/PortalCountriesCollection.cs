/*
 * Data-contract wrapper for a list of country DTOs; the parameterless constructor leaves Countries
 * null, and the other stores the given list reference as it is.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SBO.AddonLogic.Model
{
    [DataContract]
    internal class PortalCountriesCollection
    {
        [DataMember]
        public List<PortalCountryResponseDto> Countries { get; set; }

        public PortalCountriesCollection(List<PortalCountryResponseDto> countryResponseDtos)
        {
            Countries = countryResponseDtos;
        }

        public PortalCountriesCollection()
        {
        }
    }
}
