/*
 * Splits a free-text address into street, street number, city, zip, county, state, country and
 * block, guided by an address format string whose $-prefixed codes give the order of the parts. It
 * also renders a B1Address back to text by filling in the format string stored for a business
 * partner's country. A constructor runs DoSplit, which walks the format tokens in order and keeps
 * a moving index into the address; the parsed parts then sit in the instance fields behind the
 * properties. When the address does not fit the format, every part is cleared and ErrorDuringSplit
 * is set. The static helpers read address formats through the data layer and build SQL with quotes
 * doubled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using File = System.IO.File;
using SAPbobsCOM;
using SBO.DI.B1BusinessObjects;

namespace SBO.Businesslogic
{
    public class AddressFunctions
    {
        #region variables & consts

        /// <summary>
        /// Field codes: after each '$' in a format, the first character picks the field. DoSplit's
        /// switch uses these constants, and GetAddressAsString replaces the same codes as literal
        /// "$1".."$7", "$T" and "$N" text.
        /// </summary>
        private const string StreetCode = "1";
        private const string CityCode = "2";
        private const string ZipCodeCode = "3";
        private const string CountyCode = "4";
        private const string StateCode = "5";
        private const string CountryCode = "6";
        private const string BlockCode = "7";
        private const string NewlineCode = "N";
        private const string StreetNoCode = "T";

        /// <summary>
        /// Parsed address parts. Both constructors set them to empty before splitting, so a getter
        /// returns null only if a setter was given null.
        /// </summary>
        private string _street;
        private string _streetNo;
        private string _city;
        private string _zipCode;
        private string _state;
        private string _county;
        private string _countryLong;
        private string _countryShort;
        private string _block;

        #endregion

        #region Contruction
        
        /// <summary>
        /// Runs the split with "DK" passed as the default short country code. It then flags an
        /// error when the resulting short code is longer than two characters or empty.
        /// </summary>
        public AddressFunctions(string format, string address, string altSplitString)
        {
            _street = String.Empty;
            _streetNo = String.Empty;
            _city = String.Empty;
            _zipCode = String.Empty;
            _state = String.Empty;
            _county = String.Empty;
            _countryLong = String.Empty;
            _countryShort = String.Empty;
            _block = String.Empty;
            DoSplit(format, address, altSplitString, "DK");
            if(_countryShort.Length > 2 || _countryShort == String.Empty)
            {
                ErrorDuringSplit = true;
            }
        }

        /// <summary>
        /// Same as the other constructor, but the caller supplies the default short country code.
        /// Only DoSplit's own length check can flag a non-fitting code.
        /// </summary>
        public AddressFunctions(string format, string address, string altSplitString, string defaultCountryShort)
        {
            _street = String.Empty;
            _streetNo = String.Empty;
            _city = String.Empty;
            _zipCode = String.Empty;
            _state = String.Empty;
            _county = String.Empty;
            _countryLong = String.Empty;
            _countryShort = String.Empty;
            _block = String.Empty;
            DoSplit(format, address, altSplitString, defaultCountryShort);
        }
        #endregion
        /// <summary>
        /// Builds the display text for an address. It looks up the country and state names, fetches
        /// the format of the partner's country, and replaces each placeholder with the matching
        /// value. A suffix [P] gives first-letter case, [U] upper case and [O] lower case; D
        /// variants use the looked-up name instead of the code.
        /// </summary>
        public static string GetAddressAsString(BusinessPartners bp, B1Address address)
        {
            if (bp == null)
            {
                throw new ArgumentNullException("bp");
            }

            if (address == null)
            {
                throw new ArgumentNullException("address");
            }
            // The address's own country code wins; the business partner's country is used only
            // when the address has none.
            string country = !string.IsNullOrEmpty(address.CountryCode) ? address.CountryCode : bp.Country;
            var dl = DataAccess.DataLayerHelper.GetBestPossibleDataLayerInstance();
            string countryName = dl.GetValueAsString("SELECT Name FROM OCRY WHERE Code = '" + EscapeSqlValue(country) + "'");
            string stateName = dl.GetValueAsString("SELECT Name FROM OCST WHERE Code = '" + EscapeSqlValue(address.StateCode) +  "' AND Country = '" + EscapeSqlValue(country) + "'");
            var format = GetFormatByBusinessPartner(bp.CardCode);
            // Strips every "$L[...]" segment, including its brackets, from the format before
            // substitution, so that text never reaches the output. Example: "$L[x]$1" becomes
            // "$1".
            while(format.Contains("$L["))
            {
                int beginIndex = format.IndexOf("$L[");
                int endIndex = format.IndexOf("]", beginIndex);
                format = format.Remove(beginIndex, endIndex - beginIndex + 1);
            }
            // Suffixed forms must be replaced before the bare code, otherwise "$1" would match
            // inside "$1[P]" and leave a stray "[P]" behind. Example: for street "main st",
            // "$1[P]" gives "Main St", while a bare "$1" keeps "main st" as stored.
            format = format.Replace("$1[P]", ToFirstCase(address.Street));
            format = format.Replace("$1[U]", address.Street.ToUpperInvariant());
            format = format.Replace("$1[O]", address.Street.ToLowerInvariant());
            format = format.Replace("$1", address.Street);

            format = format.Replace("$2[P]", ToFirstCase(address.City));
            format = format.Replace("$2[U]", address.City.ToUpperInvariant());
            format = format.Replace("$2[O]", address.City.ToLowerInvariant());
            format = format.Replace("$2", address.City);

            format = format.Replace("$3[P]", ToFirstCase(address.ZipCode));
            format = format.Replace("$3[U]", address.ZipCode.ToUpperInvariant());
            format = format.Replace("$3[O]", address.ZipCode.ToLowerInvariant());
            format = format.Replace("$3", address.ZipCode);

            format = format.Replace("$4[P]", ToFirstCase(address.County));
            format = format.Replace("$4[U]", address.County.ToUpperInvariant());
            format = format.Replace("$4[O]", address.County.ToLowerInvariant());
            format = format.Replace("$4", address.County);

            format = format.Replace("$7[P]", ToFirstCase(address.Block));
            format = format.Replace("$7[U]", address.Block.ToUpperInvariant());
            format = format.Replace("$7[O]", address.Block.ToLowerInvariant());
            format = format.Replace("$7", address.Block);

            format = format.Replace("$5[P]", ToFirstCase(address.StateCode));
            format = format.Replace("$5[U]", address.StateCode.ToUpperInvariant());
            format = format.Replace("$5[O]", address.StateCode.ToLowerInvariant());

            // The D variants insert the state name read from OCST rather than the state code. They
            // come before the bare "$5" so that one cannot consume their prefix.
            format = format.Replace("$5[PD]", ToFirstCase(stateName));
            format = format.Replace("$5[UD]", stateName.ToUpperInvariant());
            format = format.Replace("$5[OD]", stateName.ToLowerInvariant());
            format = format.Replace("$5[D]", stateName);
            format = format.Replace("$5", address.StateCode);

            format = format.Replace("$6[P]", ToFirstCase(country));
            // Country may be null when neither the address nor the partner has one, so the upper
            // and lower case calls are guarded.
            if (country != null)
            {
                format = format.Replace("$6[U]", country.ToUpperInvariant());
                format = format.Replace("$6[O]", country.ToLowerInvariant());
            }
            format = format.Replace("$6[PD]", ToFirstCase(countryName));
            format = format.Replace("$6[UD]", countryName.ToUpperInvariant());
            format = format.Replace("$6[OD]", countryName.ToLowerInvariant());
            format = format.Replace("$6[D]", countryName);
            format = format.Replace("$6", country);

            format = format.Replace("$T[P]", ToFirstCase(address.StreetNo));
            format = format.Replace("$T[U]", address.StreetNo.ToUpperInvariant());
            format = format.Replace("$T[O]", address.StreetNo.ToLowerInvariant());
            format = format.Replace("$T", address.StreetNo);

            // Each "$N" becomes the platform newline.
            format = format.Replace("$N", Environment.NewLine);
            return format;
        }
        #region String Building Functions

        /// <summary>
        /// Parses the address by walking the format's tokens left to right. sIndex marks where the
        /// next part starts. A part ends at the next altSplitString, or at the next "\r" when a
        /// newline token follows it. The last token takes the rest of the address. Example: format
        /// "$1 $T$N$3 $2" with "Main 5\r\n1000 Springfield" gives street "Main", streetNo "5", zip
        /// "1000" and city "Springfield".
        /// </summary>
        private void DoSplit(string format, string address, string altSplitString, string defaultCountryShort)
        {
            if(string.IsNullOrEmpty(altSplitString))
            {
                // Without a separator, parts are split on a single space, so multi-word values
                // only fit where the next token is $N or the part is last.
                altSplitString = " ";
            }
            // When a new split is to be done, we should clear the error flag
            ErrorDuringSplit = false;

            // For catching exceptions
            try
            {
                // If the format is emtpy, then we can't do a split
                if (string.IsNullOrEmpty(format))
                {
                    throw new ArgumentException("AddressFormat String was empty");
                }

                // Delimit on every occurence of the dollartegn
                string[] format_arr = format.Split(new string[] { "$" }, StringSplitOptions.RemoveEmptyEntries);

                // Integer values for the index into the string
                int sIndex = 0;

                for (int tokenIndex = 0; tokenIndex < format_arr.Length; tokenIndex++)
                {
                    // Lets Trim the string and grab the First character
                    //	trim, because EDI-import may contain eg. ' 1[*]'
                    string tokenCode = format_arr[tokenIndex].Trim().Substring(0, 1);
                    // Determine who is who
                    switch (tokenCode)
                    {
                        // If street
                        case StreetCode:
                            // if its the last statement, grab the last part of the string
                            if (tokenIndex == format_arr.Length - 1)
                            {
                                // Last token: everything from sIndex to the end of the address
                                // belongs to this part.
                                _street = address.Substring(sIndex);
                            }
                            else
                            {
                                // If the next string is equal to a newline, means that the street must be the last item on the line
                                if (format_arr[tokenIndex + 1] == NewlineCode)
                                {
                                    int tIndex = address.IndexOf("\r", sIndex);
                                    _street = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex;
                                }
                                else
                                {
                                    // If the separator is not found, IndexOf returns -1 and
                                    // Substring throws. The catch block then clears all parts and
                                    // flags the error.
                                    int tIndex = address.IndexOf(altSplitString, sIndex);
                                    _street = address.Substring(sIndex, tIndex - (sIndex));
                                    // Skips the separator so the next part starts after it.
                                    sIndex = tIndex + altSplitString.Length;
                                }
                            }
                            break;
                        // If streetNo
                        case StreetNoCode:
                            // if its the last statement, grab the last part of the string
                            if (tokenIndex == format_arr.Length - 1)
                            {
                                _streetNo = address.Substring(sIndex);
                            }
                            else
                            {
                                // If the next string is equal to a newline, means that the street must be the last item on the line
                                if (format_arr[tokenIndex + 1] == NewlineCode)
                                {
                                    int tIndex = address.IndexOf("\r", sIndex);
                                    _streetNo = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex;
                                }
                                else
                                {
                                    int tIndex = address.IndexOf(altSplitString, sIndex);
                                    _streetNo = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex + altSplitString.Length;
                                }
                            }
                            break;
                        // If city
                        case CityCode:
                            // if its the last statement, grab the last part of the string
                            if (tokenIndex == format_arr.Length - 1)
                            {
                                _city = address.Substring(sIndex);
                            }
                            else
                            {
                                // If the next string is equal to a newline, means that the street must be the last item on the line
                                if (format_arr[tokenIndex + 1] == NewlineCode)
                                {
                                    int tIndex = address.IndexOf("\r", sIndex);
                                    _city = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex;
                                }
                                else
                                {
                                    int tIndex = address.IndexOf(altSplitString, sIndex);
                                    _city = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex + altSplitString.Length;
                                }
                            }
                            break;
                        // If zipcode
                        case ZipCodeCode:
                            // if its the last statement, grab the last part of the string
                            if (tokenIndex == format_arr.Length - 1)
                            {
                                _zipCode = address.Substring(sIndex);
                            }
                            else
                            {
                                // If the next string is equal to a newline, means that the street must be the last item on the line
                                if (format_arr[tokenIndex + 1] == NewlineCode)
                                {
                                    int tIndex = address.IndexOf("\r", sIndex);
                                    _zipCode = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex;
                                }
                                else
                                {
                                    int tIndex = address.IndexOf(altSplitString, sIndex);
                                    _zipCode = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex + altSplitString.Length;
                                }
                            }
                            break;
                        // If state
                        case StateCode:
                            // if its the last statement, grab the last part of the string
                            if (tokenIndex == format_arr.Length - 1)
                            {
                                _state = address.Substring(sIndex);
                            }
                            else
                            {
                                // If the next string is equal to a newline, means that the street must be the last item on the line
                                if (format_arr[tokenIndex + 1] == NewlineCode)
                                {
                                    int tIndex = address.IndexOf("\r", sIndex);
                                    _state = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex;
                                }
                                else
                                {
                                    int tIndex = address.IndexOf(altSplitString, sIndex);
                                    _state = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex + altSplitString.Length;
                                }
                            }
                            break;
                        // If county
                        case CountyCode:
                            // if its the last statement, grab the last part of the string
                            if (tokenIndex == format_arr.Length - 1)
                            {
                                _county = address.Substring(sIndex);
                            }
                            else
                            {
                                // If the next string is equal to a newline, means that the street must be the last item on the line
                                if (format_arr[tokenIndex + 1] == NewlineCode)
                                {
                                    int tIndex = address.IndexOf("\r", sIndex);
                                    _county = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex;
                                }
                                else
                                {
                                    int tIndex = address.IndexOf(altSplitString, sIndex);
                                    _county = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex + altSplitString.Length;
                                }
                            }
                            break;
                        // Else it must be a countrycode
                        case CountryCode:
                            string countryTmp;
                            // if its the last statement, grab the last part of the string
                            if (tokenIndex == format_arr.Length - 1)
                            {
                                countryTmp = address.Substring(sIndex);
                            }
                            else
                            {
                                // If the next string is equal to a newline, means that the street must be the last item on the line
                                if (format_arr[tokenIndex + 1] == NewlineCode)
                                {
                                    int tIndex = address.IndexOf("\r", sIndex);
                                    countryTmp = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex;
                                }
                                else
                                {
                                    int tIndex = address.IndexOf(altSplitString, sIndex);
                                    countryTmp = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex + altSplitString.Length;
                                }
                            }
                            
                            // Set the country name according to the formatstring
                            if(format_arr[tokenIndex].Contains("D"))
                            {
                                _countryLong = countryTmp;
                                _countryShort = CountryFunctions.GetCodeFromName(countryTmp);
                                
                            } else
                            {
                                _countryLong = CountryFunctions.GetNameFromCode(countryTmp, "UK");
                                _countryShort = countryTmp;
                            }
                            break;
                        // Check if its a block
                        case BlockCode:
                            // if its the last statement, grab the last part of the string
                            if (tokenIndex == format_arr.Length - 1)
                            {
                                _block = address.Substring(sIndex);
                            }
                            else
                            {
                                // If the next string is equal to a newline, means that the street must be the last item on the line
                                if (format_arr[tokenIndex + 1] == NewlineCode)
                                {
                                    int tIndex = address.IndexOf("\r", sIndex);
                                    _block = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex;
                                }
                                else
                                {
                                    int tIndex = address.IndexOf(altSplitString, sIndex);
                                    _block = address.Substring(sIndex, tIndex - (sIndex));
                                    sIndex = tIndex + altSplitString.Length;
                                }
                            }
                            break;
                        // Skip the line break
                        case NewlineCode:
                            // Advances past the "\r" the previous part stopped on, and past the
                            // "\n" of a "\r\n".
                            sIndex += string.CompareOrdinal(address, sIndex, "\r\n", 0, 2) == 0 ? 2 : 1;
                            break;
                        default:
                            // Do nothing
                            break;
                    }
                }
            }
            catch(Exception ex)
            {
                _block = String.Empty;
                _city = String.Empty;
                _countryLong = String.Empty;
                _countryShort = String.Empty;
                _county = String.Empty;
                _state = String.Empty;
                _street = String.Empty;
                _streetNo = String.Empty;
                _zipCode = String.Empty;
                ErrorDuringSplit = true;
                ErrorDescription = ex.Message;
            }
            // Runs after success or failure: an empty short country code is replaced by the
            // default. After a failed split the country therefore still holds the default while
            // all other parts are empty.
            if (_countryShort == String.Empty)
            {
                _countryShort = defaultCountryShort;
            }
            // A short code longer than two characters, whether parsed, derived or the default,
            // marks the split as failed without clearing the parts.
            if (_countryShort.Length > 2)
            {
                ErrorDuringSplit = true;
            }
        }
        #endregion
        #region Properties
        public string Street
        {
            get
            {
                return _street;
            }
            set
            {
                _street = value;
            }
        }
        public string StreetNo
        {
            get
            {
                return _streetNo;
            }
            set
            {
                _streetNo = value;
            }
        }
        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                _city = value;
            }
        }
        public string ZipCode
        {
            get
            {
                return _zipCode;
            }
            set
            {
                _zipCode = value;
            }
        }
        public string Block
        {
            get
            {
                return _block;
            }
            set
            {
                _block = value;
            }
        }
        public string CountryShort
        {
            get
            {
                return _countryShort;
            }
            // Keeps both country fields consistent: setting the code also recomputes the long
            // name.
            set
            {
                // Lets also set the Country Full name
                _countryShort = value;
                _countryLong = CountryFunctions.GetNameFromCode(value, "UK");
            }
        }

        public string CountryLong
        {
            get
            {
                return _countryLong;
            }
            // Setting the name recomputes the short code, mirroring the CountryShort setter.
            set
            {
                // Lets also set the Country Short name
                _countryLong = value;
                _countryShort = CountryFunctions.GetCodeFromName(value);
            }
        }

        public string County
        {
            get
            {
                return _county;
            }
            set
            {
                _county = value;
            }
        }

        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        /// <summary>
        /// Cleared at the start of DoSplit and set when parsing throws or the short country code
        /// does not fit.
        /// </summary>
        public bool ErrorDuringSplit { get; private set; }

        /// <summary>
        /// Set only when parsing throws. DoSplit does not clear it, so it may still hold an earlier
        /// message.
        /// </summary>
        public string ErrorDescription { get; private set; }
        #endregion
        #region Format fetching and static methods
        /// <summary>
        /// Returns the OADF format linked to a country through OCRY.AddrFormat, with the code's
        /// quotes doubled.
        /// </summary>
        public static string GetFormatByCountry(string countryCode)
        {
            const string sQuery = "SELECT T0.Format FROM OADF T0 JOIN " +
                "OCRY T1 ON T1.AddrFormat = T0.Code WHERE T1.Code = '{0}'";
            
            return DataAccess.DataLayerHelper.GetBestPossibleDataLayerInstance().GetValueAsString(String.Format(sQuery, EscapeSqlValue(countryCode)));
        }

        /// <summary>
        /// Same format lookup, but reached through the business partner's country in OCRD. The card
        /// code is quoted as a Unicode (N'') literal after its quotes are doubled.
        /// </summary>
        public static string GetFormatByBusinessPartner(string cardCode)
        {
            const string sQuery = "SELECT T0.Format FROM OADF T0 JOIN " +
                "OCRY T1 ON T1.AddrFormat = T0.Code JOIN OCRD T2 ON T1.Code=T2.Country " + 
                "WHERE T2.CardCode = N'{0}'";

            
            string query = String.Format(sQuery, cardCode.Replace("'", "''"));
            return DataAccess.DataLayerHelper.GetBestPossibleDataLayerInstance().GetValueAsString(query);
        }
        
        /// <summary>
        /// Resolves the document table from the object type, then follows the document's card code
        /// to the partner's country format. The table name goes into the query as-is, and the
        /// integer docEntry is formatted inside quotes.
        /// </summary>
        public static string GetFormatByDocument(int docEntry, BoObjectTypes docType)
        {
            String table = Documents.GetTableNameFromDocumentType(docType);

            const string sQuery = "SELECT T0.Format FROM OADF T0 JOIN " +
                                  "OCRY T1 ON T1.AddrFormat = T0.Code JOIN " +
                                  "OCRD T2 ON T1.Code=T2.Country JOIN " + 
                                  "{0} T3 ON T3.CardCode = T2.CardCode WHERE T3.DocEntry = '{1}'";

            string query = string.Format(sQuery, table, docEntry);
            return DataAccess.DataLayerHelper.GetBestPossibleDataLayerInstance().GetValueAsString(query);
        }

        /// <summary>
        /// Doubles single quotes for use inside a SQL string literal and passes null through as
        /// null. When concatenated into a query, null then yields an empty literal ''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Lower-cases the text, splits it on single spaces, drops empty pieces and capitalizes
        /// each word's first letter, joining the words with one space. Example: "  NEW  york"
        /// becomes "New York", so repeated and outer spaces collapse.
        /// </summary>
        private static string ToFirstCase(string stringValue)
        {
            stringValue = stringValue.ToLowerInvariant();
            string[] splittedSringValue = stringValue.Split(' ');
            stringValue = string.Empty;
            bool firstWord = true;
            foreach (string stringPart in splittedSringValue.Where(stringPart => stringPart.Length > 0))
            {
                if(firstWord)
                {
                    stringValue = stringValue + stringPart.Substring(0, 1).ToUpperInvariant() + stringPart.Substring(1);
                    firstWord = false;
                }
                else
                {
                    stringValue = stringValue + " " + stringPart.Substring(0, 1).ToUpperInvariant() + stringPart.Substring(1);
                }
            }
            return stringValue;
        }
        #endregion
    }
}
