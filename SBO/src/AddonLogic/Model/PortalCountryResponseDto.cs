/*
 * Data-contract record for one country: numeric Id, two-letter Iso2 code and Name; the
 * parameterless constructor leaves them at 0 and null.
 */
using System.Runtime.Serialization;

namespace SBO.AddonLogic.Model
{
    [DataContract]
    internal class PortalCountryResponseDto
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Iso2 { get; set; }
        [DataMember]
        public string Name { get; set; }

        public PortalCountryResponseDto(int id, string iso2, string name)
        {
            Id = id;
            Iso2 = iso2;
            Name = name;
        }

        public PortalCountryResponseDto()
        {
        }
    }
}
