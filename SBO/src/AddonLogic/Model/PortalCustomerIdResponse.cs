/*
 * Data-contract response that carries only a customer Id, which is held as a string.
 */
using System.Runtime.Serialization;

namespace SBO.AddonLogic.Model
{
    [DataContract]
    internal class PortalCustomerIdResponse
    {
        [DataMember]
        public string Id { get; set; }

        public PortalCustomerIdResponse(string id)
        {
            Id = id;
        }

        public PortalCustomerIdResponse()
        {
        }
    }
}
