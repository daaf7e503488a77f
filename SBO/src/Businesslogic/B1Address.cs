/*
 * Holds one address's parts as read-only values after construction. GetAddressAsString reads them
 * to fill an address format's placeholders.
 */
using System;

namespace SBO.Businesslogic
{
    public class B1Address
    {
        /// <summary>
        /// Older form without a street number, so StreetNo stays null.
        /// </summary>
        [Obsolete("Use other constructor")]
        public B1Address(string street, string city, string zipCode, string county, string stateCode,
                         string countryCode, string block)
        {
            Street = street;
            City = city;
            ZipCode = zipCode;
            County = county;
            StateCode = stateCode;
            CountryCode = countryCode;
            Block = block;
        }

        /// <summary>
        /// Sets every part, including the street number. Values are stored exactly as given, with
        /// no trimming or null checks.
        /// </summary>
        public B1Address(string street, string streetNo, string city, string zipCode, string county, string stateCode,
                         string countryCode, string block)
        {
            Street = street;
            StreetNo = streetNo;
            City = city;
            ZipCode = zipCode;
            County = county;
            StateCode = stateCode;
            CountryCode = countryCode;
            Block = block;
        }

        public string Street { get; private set; }
        public string StreetNo { get; private set; }
        public string City { get; private set; }
        public string ZipCode { get; private set; }
        public string County { get; private set; }
        public string StateCode { get; private set; }
        public string CountryCode { get; private set; }
        public string Block { get; private set; }
    }
}
