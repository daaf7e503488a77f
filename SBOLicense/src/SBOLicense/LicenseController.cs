/*
 * Turns an encrypted license string into a License object and checks it against the running
 * add-on. DecryptLicenseData base64-decodes and Triple-DES-decrypts the text through Decrypt,
 * whose key comes from ComputeKeyHash. It then checks the XML shape with HasValidXmlStructure and
 * the field formats with HasValidLicenseData before copying fields, components and additional data
 * onto the License. ValidateLicense runs its checks in a fixed order, stops at the first failure
 * and sets Status with a formatted reason; only a full pass sets the static flag that
 * IsLicenseValidated returns, and nothing in this class clears it. The remaining methods build or
 * mark License and LicenseComponent objects for missing, timed-out, temporary or failed cases, or
 * build the request that activates a component.
 */
namespace SBOLicense
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;
    using SBO.AddonLogic;
    using SBOLicense.Model;

    public class LicenseController
    {
        /// <summary>
        /// Process-wide flag, false until a call to ValidateLicense passes every check. All callers
        /// share it and this class never resets it, so once one license validates,
        /// IsLicenseValidated keeps returning true even if a later license fails.
        /// </summary>
        private static bool _localIp;

        #region HackPreventionStuff
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsLicenseValidated()
        {
            // Reports whether any call has reached the end of ValidateLicense, not the status of a
            // particular License object.
            return _localIp;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ValidateLicense(License license, Version assemblyVersion, string productIdentifier,
            string userName, string installationId, List<string> validNames,
            string SboTranslationTooHighVersion, 
            string SboTranslationMaxNumberOfDatabasesExceeded,
            string SboTranslationLicenseIsOnlyValidFromTo, 
            string SboTranslationUserNotAssignedLicense, 
            string SboTranslationInvalidCustomerId,
            string SboTranslationInvalidProductId, 
            string SboTranslationInvalidNumberOfAssignedUsers)
        {
            // Cleared before any check, so every outcome, valid or not, replaces the temporary
            // state that CreateTemporaryValidLicense sets.
            license.IsLicenseTemporary = false;
            if (license.Version != null)
            {
                Version minCompatibleVersion = assemblyVersion;
                if (new Version(license.Version.Major, license.Version.Minor, license.Version.Build, int.MaxValue) < minCompatibleVersion)
                {
                    license.Status = SboLicenseStatus.LicenseExpired;
                    // Placeholder {0} receives the license version and {1} the assembly version,
                    // both with four components.
                    license.InvalidReasonText = string.Format(SboTranslationTooHighVersion, license.Version.ToString(4), minCompatibleVersion.ToString(4));
                    return;
                }
            }

            if (!license.DbValid)
            {
                license.Status = SboLicenseStatus.NotValid;
                // No arguments are passed, so the translation text must contain no format
                // placeholders.
                license.InvalidReasonText = string.Format(SboTranslationMaxNumberOfDatabasesExceeded);
                return;
            }


            // Both bounds are inclusive and compared with today's date at midnight; ValidFrom and
            // ValidTo come from yyyyMMdd text and carry no time part, so the last day of the range
            // still passes.
            if (!(license.ValidFrom <= DateTime.Today && license.ValidTo >= DateTime.Today))
            {
                license.Status = SboLicenseStatus.LicenseExpired;
                license.InvalidReasonText = string.Format(SboTranslationLicenseIsOnlyValidFromTo, license.ValidFrom.ToString("yyyyMMdd", CultureInfo.InvariantCulture), license.ValidTo.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
                return;
            }


            // The user name "SYSTEM" skips the assignment check; any other name must appear in
            // validNames, compared case-sensitively by List.Contains.
            if (userName != "SYSTEM" && !validNames.Contains(userName))
            {
                license.Status = SboLicenseStatus.UserNotAssignedLicense;
                license.InvalidReasonText = string.Format(SboTranslationUserNotAssignedLicense, userName);
                return;
            }

            // Placeholder {0} receives the installation id and {1} the id stored in the license.
            if (license.CustomerIdentifier != installationId)
            {
                license.Status = SboLicenseStatus.InvalidCustomerIdentifier;
                license.InvalidReasonText = string.Format(SboTranslationInvalidCustomerId, installationId, license.CustomerIdentifier);
                return;
            }

            // Placeholder {0} receives the expected product id and {1} the one stored in the
            // license.
            if (license.ProductIdentifier != productIdentifier)
            {
                license.Status = SboLicenseStatus.InvalidProductId;
                license.InvalidReasonText = string.Format(SboTranslationInvalidProductId, productIdentifier, license.ProductIdentifier);
                return;
            }

            // Fails only when more names are assigned than the license allows. Example:
            // NumberOfUsers 5 with 6 names fails, with 5 names passes.
            if (license.NumberOfUsers < validNames.Count)
            {
                license.Status = SboLicenseStatus.InvalidNumberOfAssignedUsers;
                license.InvalidReasonText = string.Format(SboTranslationInvalidNumberOfAssignedUsers, license.NumberOfUsers, validNames.Count);
                return;
            }


            // Reached only after every earlier check has passed, which is the single place the
            // shared flag becomes true.
            license.Status = SboLicenseStatus.Valid;
            _localIp = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetSaltSource()
        {
            // Source text for the key hash; changing it changes the derived key, so licenses
            // encrypted with the current key would no longer decrypt.
            return "A96EE8761235BCDB32C55C3845&04.C6";
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Decrypt(string input)
        {
            //Encoding of the source string
            string key;
            UTF8Encoding utf8 = new UTF8Encoding();
            TripleDES tripleDes;

            // Convert.FromBase64String throws FormatException for text that is not base64;
            // DecryptLicenseData does not catch it, so it reaches that method's caller.
            byte[] inputArray = Convert.FromBase64String(input);

            //Initializing the key
            key = ComputeKeyHash(Encoding.UTF8.GetBytes(GetSaltSource())).Substring(0, 24);
            tripleDes = TripleDES.Create();

            //Setting Padding to Zeros
            tripleDes.Padding = PaddingMode.Zeros;

            //Setting the Cipher Mode to Electronic Code Book
            tripleDes.Mode = CipherMode.ECB;
            // ComputeKeyHash returns 32 lowercase hex characters; the first 24 are encoded as 24
            // one-byte UTF-8 characters, giving the 192-bit key Triple-DES expects.
            tripleDes.Key = utf8.GetBytes(key);

            byte[] inputArrayBA = inputArray;

            MemoryStream memoryStream = new MemoryStream(inputArrayBA, 0, inputArrayBA.Length);
            ICryptoTransform cryptoRead = tripleDes.CreateDecryptor();
            // The CryptoStream decrypts as the reader pulls bytes, and StreamReader decodes the
            // plaintext as UTF-8 by default.
            string outputString = new StreamReader(new CryptoStream(memoryStream,
                cryptoRead, CryptoStreamMode.Read)).ReadToEnd();

            //Remove the 0 padding which was added at the end
            while (outputString.Length > 0 && outputString.EndsWith("\0"))
            {
                // Zero padding leaves NUL characters after the last plaintext character; they are
                // removed one at a time, and any NULs that were genuinely at the end of the
                // plaintext go with them.
                outputString = outputString.Substring(0, outputString.Length - 1);
            }

            return outputString;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static License DecryptLicenseData(string encryptedLicenseData, out List<string> warningsToLogToFile,
            string SboTranslationInternalErrorLicenseWasEmpty, 
            string SboTranslationDataWasCorruptMalformedXml,
            string SboTranslationDataWasCorruptNotCorrectSchema,
            string SboTranslationDataWasCorruptParseError
            )
        {
            warningsToLogToFile = new List<string>();
            License license = new License();
            // Only the exact empty string is caught here; null goes on to Decrypt, where
            // Convert.FromBase64String throws ArgumentNullException.
            if (encryptedLicenseData == string.Empty)
            {
                license.Status = SboLicenseStatus.NotValid;
                license.InvalidReasonText = SboTranslationInternalErrorLicenseWasEmpty;
                warningsToLogToFile.Add("Error. SBO Licence Validation was provided with empty Encrypted License Data.");
                return license;
            }

            string decryptedXmlData = Decrypt(encryptedLicenseData);

            XmlDocument xmlDoc = new XmlDataDocument();
            try
            {
                // Only XmlException is caught, mapping unparsable plaintext to InvalidStructure;
                // other exceptions reach the caller.
                xmlDoc.LoadXml(decryptedXmlData);
            }
            catch (XmlException exc)
            {
                license.Status = SboLicenseStatus.InvalidStructure;
                license.InvalidReasonText = SboTranslationDataWasCorruptMalformedXml;
                warningsToLogToFile.Add(exc.Message);
                return license;
            }

            // The structure check must come first, because HasValidLicenseData and the loop below
            // take the first License element without checking that one exists.
            if (!HasValidXmlStructure(xmlDoc))
            {
                license.Status = SboLicenseStatus.InvalidStructure;
                license.InvalidReasonText = SboTranslationDataWasCorruptNotCorrectSchema;
                warningsToLogToFile.Add("Content of Encrypted License Data  was structured unexpectedly.");
                return license;
            }

            if (!HasValidLicenseData(xmlDoc))
            {
                license.Status = SboLicenseStatus.InvalidData;
                license.InvalidReasonText = SboTranslationDataWasCorruptParseError;
                warningsToLogToFile.Add("Document structure was invalid and could not be read");
                return license;
            }

            // Only direct children of the single License element are read; unknown element names
            // fall through the switch and are ignored.
            XmlNode license0 = xmlDoc.GetElementsByTagName("License").Item(0);
            string licText;
            String[] versionElements;
            for (int licensePropertyIndex = 0; licensePropertyIndex < license0.ChildNodes.Count; licensePropertyIndex++)
            {
                XmlNode node = license0.ChildNodes.Item(licensePropertyIndex);
                licText = node.Name;
                switch (licText)
                {
                    case "PRODUCTID":
                        license.ProductIdentifier = node.InnerText;
                        break;
                    case "PRODUCTNAME":
                        license.ProductName = node.InnerText;
                        break;
                    case "CUSTOMERIDENTIFIER":
                        license.CustomerIdentifier = node.InnerText;
                        break;
                    case "NUMBEROFUSERS":
                        // Convert.ToInt32 and DateTime.ParseExact below throw on malformed text,
                        // and those exceptions are not caught in this method.
                        license.NumberOfUsers = Convert.ToInt32(node.InnerText);
                        break;
                    case "VALIDFROM":
                        license.ValidFrom = DateTime.ParseExact(node.InnerText, "yyyyMMdd", CultureInfo.InvariantCulture);
                        break;
                    case "VALIDTO":
                        license.ValidTo = DateTime.ParseExact(node.InnerText, "yyyyMMdd", CultureInfo.InvariantCulture);
                        break;
                    case "EDITION":
                        license.Edition = node.InnerText;
                        break;
                    case "VERSION":
                        versionElements = node.InnerText.Split('.');
                        if (versionElements.Length == 4)
                        {
                            license.Version = new Version(Convert.ToInt32(versionElements[0]),
                                Convert.ToInt32(versionElements[1]), Convert.ToInt32(versionElements[2]),
                                Convert.ToInt32(versionElements[3]));
                        }
                        else
                        {
                            license.Version = null;
                        }
                        break;
                    case "HIGHESTVERSIONNOTINBETA":
                        versionElements = node.InnerText.Split('.');
                        if (versionElements.Length == 4)
                        {
                            // Parsed by the same four-part rule as VERSION; nothing in this class
                            // reads the value afterwards.
                            license.HighestVersionNotInBeta = new Version(Convert.ToInt32(versionElements[0]),
                                Convert.ToInt32(versionElements[1]), Convert.ToInt32(versionElements[2]),
                                Convert.ToInt32(versionElements[3]));
                        }
                        else
                        {
                            license.HighestVersionNotInBeta = null;
                        }
                        break;
                    case "MAINTENANCEWARNING":
                        // Only the exact upper-case text "TRUE" sets the warning; any other text,
                        // including "true", clears it.
                        license.MaintenanceWarning =
                            node.InnerText == "TRUE";
                        break;
                    case "COMPONENTS":
                        ReadComponentsInto(license, node.ChildNodes);
                        break;
                }

            }

            // DBVALID is searched anywhere in the document and only its first occurrence counts; a
            // case-insensitive "FALSE" clears DbValid, while absence or any other text leaves
            // DbValid as the License constructor set it.
            XmlNodeList dbValidNodes = xmlDoc.GetElementsByTagName("DBVALID");
            if (dbValidNodes.Count != 0 && dbValidNodes.Item(0).InnerText.ToUpper() == "FALSE")
            {
                license.DbValid = false;
            }

            // Only the children of the first ADDITIONALDATA element are applied.
            XmlNodeList additionalDataNodes = xmlDoc.GetElementsByTagName("ADDITIONALDATA");
            if (additionalDataNodes.Count != 0)
            {
                ApplyAdditionalDataTo(license, additionalDataNodes.Item(0).ChildNodes);
            }

            return license;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ApplyAdditionalDataTo(object license, IEnumerable additionalDataNodes)
        {
            // The foreach casts every child to XmlElement, so a text or comment child throws
            // InvalidCastException.
            foreach (XmlElement node in additionalDataNodes)
            {
                string elementName = node.Name;
                switch (elementName)
                {
                    // Dates must be in yyyyMMdd form; DateTime.ParseExact throws FormatException
                    // otherwise.
                    case "MAINTENANCEFROM":
                        ((License)license).AdditionalData.MaintenanceFrom = DateTime.ParseExact(node.InnerText, "yyyyMMdd", CultureInfo.InvariantCulture);
                        break;
                    case "MAINTENANCETO":
                        ((License)license).AdditionalData.MaintenanceTo = DateTime.ParseExact(node.InnerText, "yyyyMMdd", CultureInfo.InvariantCulture);
                        break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasValidLicenseData(XmlDocument licenseDocument)
        {
            // The caller has already confirmed that exactly one License element exists, so Item(0)
            // is not null here.
            XmlNode startNode = licenseDocument.GetElementsByTagName("License").Item(0);
            int xmlNodeCount = startNode.ChildNodes.Count;

            for (int i = 0; i < xmlNodeCount; i++)
            {
                XmlNode node = startNode.ChildNodes.Item(i);
                String elementName = node.Name;

                switch (elementName)
                {
                    case "NUMBEROFUSERS":
                        int num;
                        if (!int.TryParse(node.InnerText, out num))
                            return false;
                        // A valid number moves on to the next child without deciding the result.
                        continue;
                    case "VALIDFROM":
                        DateTime dateTime;
                        if (!DateTime.TryParseExact(node.InnerText, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
                            return false;
                        continue;
                    case "VALIDTO":
                        if (!DateTime.TryParseExact(node.InnerText, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
                            return false;
                        continue;
                    case "VERSION":
                        string[] strArray = node.InnerText.Split('.');
                        if (strArray.Length == 4)
                        {
                            int versionPart;
                            bool majorValid = int.TryParse(strArray[0], out versionPart);
                            bool minorValid = int.TryParse(strArray[1], out versionPart);
                            bool buildValid = int.TryParse(strArray[2], out versionPart);
                            bool revisionValid = int.TryParse(strArray[3], out versionPart);
                            // The non-short-circuit & evaluates all four flags; the result is true
                            // only when every part parsed as an int.
                            return (majorValid & minorValid & buildValid & revisionValid);
                        }
                        if (strArray.Length != 1)
                            return false;
                        return strArray[0] == "*";
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasValidXmlStructure(XmlDocument licenseDocument)
        {
            // The document may have only one child node, so an XML declaration or comment next to
            // the root element makes this return false.
            if (licenseDocument.ChildNodes.Count != 1)
                return false;

            // GetElementsByTagName counts descendants at any depth, so each of these tag names
            // must occur exactly once anywhere in the document, not just under License.
            return licenseDocument.GetElementsByTagName("License").Count == 1
                   && licenseDocument.GetElementsByTagName("PRODUCTID").Count == 1
                   && licenseDocument.GetElementsByTagName("CUSTOMERIDENTIFIER").Count == 1
                   && licenseDocument.GetElementsByTagName("NUMBEROFUSERS").Count == 1
                   && licenseDocument.GetElementsByTagName("VALIDFROM").Count == 1
                   && licenseDocument.GetElementsByTagName("VALIDTO").Count == 1
                   && licenseDocument.GetElementsByTagName("EDITION").Count == 1
                   && licenseDocument.GetElementsByTagName("VERSION").Count == 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsComponentValid(string moduleProductIdentifier, License license)
        {
            // Returns false when the id is absent; a component that is present counts only when
            // its Status is Valid, as set by ValidateComponent.
            return license.Components.ContainsKey(moduleProductIdentifier) &&
                   license.Components[moduleProductIdentifier].Status == SboLicenseStatus.Valid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReadComponentsInto(License license, IEnumerable componentsNodes)
        {
            // Children other than COMPONENT elements are skipped, but each child must still be an
            // element for the cast to succeed.
            foreach (XmlElement node in componentsNodes)
            {
                if (node.Name != "COMPONENT")
                    continue;

                LicenseComponent component = new LicenseComponent();
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode componentChildNode = node.ChildNodes.Item(i);
                    String componentName = componentChildNode.Name;
                    switch (componentName)
                    {
                        case "PRODUCTID":
                            component.ProductIdentifier = componentChildNode.InnerText;
                            break;
                        case "PRODUCTNAME":
                            component.ProductName = componentChildNode.InnerText;
                            break;
                        case "VALIDFROM":
                            component.ValidFrom = DateTime.ParseExact(componentChildNode.InnerText, "yyyyMMdd", CultureInfo.InvariantCulture);
                            break;
                        case "VALIDTO":
                            component.ValidTo = DateTime.ParseExact(componentChildNode.InnerText, "yyyyMMdd", CultureInfo.InvariantCulture);
                            break;
                        case "NUMBEROFUSERS":
                            component.NumberOfUsers = Convert.ToInt32(componentChildNode.InnerText);
                            break;
                        case "EDITION":
                            component.Edition = componentChildNode.InnerText;
                            break;
                    }
                }

                // When two components share a ProductIdentifier, the first one read is kept and
                // later ones are dropped.
                if (!license.Components.ContainsKey(component.ProductIdentifier))
                {
                    license.Components.Add(component.ProductIdentifier, component);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static License CreateLicenseDoesNotExistLicense(string SboTranslationLicenseDoesNotExist)
        {
            License license = new License();
            // Status is set to LicenseDoesNotExist and the caller's translated text is kept as the
            // reason.
            license.Status = SboLicenseStatus.LicenseDoesNotExist;
            license.InvalidReasonText = SboTranslationLicenseDoesNotExist;

            return license;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static License CreateTimeoutLicense(string reason)
        {
            License license = new License();
            // Gives status Timeout, whereas SetLicenseAsTimedOut below marks an existing license
            // NotValid with a fixed English reason.
            license.Status = SboLicenseStatus.Timeout;
            license.InvalidReasonText = reason;

            return license;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLicenseAsTimedOut(License license)
        {
            license.Status = SboLicenseStatus.NotValid;
            // The reason text is fixed English and is not taken from a translation parameter.
            license.InvalidReasonText = "Validation timed out";
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLicenseAsFailedByException(Exception exception, License license)
        {
            // Clears the temporary flag as ValidateLicense does, so a failure replaces the state
            // of a placeholder license; the exception message becomes the reason shown.
            license.IsLicenseTemporary = false;
            license.InvalidReasonText = exception.Message;
            license.Status = SboLicenseStatus.NotValid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static License CreateTemporaryValidLicense()
        {
            License license = new License();
            // Reports Valid but is flagged temporary, and it does not set the shared flag, so
            // IsLicenseValidated stays unchanged.
            license.Status = SboLicenseStatus.Valid;
            license.InvalidReasonText = "Checking License";
            license.IsLicenseTemporary = true;

            return license;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static License CreateNotValidLicense(string invalidReasonText)
        {
            License license = new License();
            license.Status = SboLicenseStatus.NotValid;
            license.InvalidReasonText = invalidReasonText;

            return license;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ComputeKeyHash(object input)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] data = (byte[])md5.ComputeHash((byte[])input);

            // MD5 gives 16 bytes; BitConverter.ToString renders them as "AB-CD-…", and removing
            // the dashes and lowering case leaves 32 hex characters.
            return BitConverter.ToString(data).Replace("-", string.Empty).ToLower();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetComponentAsExpired(LicenseComponent licenseComponent)
        {
            licenseComponent.Status = SboLicenseStatus.LicenseExpired;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ValidateComponent(LicenseComponent licenseComponent, bool userHasALicense)
        {
            // True maps to Valid and false to UserNotAssignedLicense; no other component property
            // is checked.
            licenseComponent.Status = userHasALicense ? SboLicenseStatus.Valid : SboLicenseStatus.UserNotAssignedLicense;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetComponentAsInvalidumberOfAssigedUsers(LicenseComponent licenseComponent)
        {
            licenseComponent.Status = SboLicenseStatus.InvalidNumberOfAssignedUsers;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static HttpWebRequest GetActivateComponentRequest(string productIdentifier, string customerIdentifier, string componentIdentifier, WebProxy webProxy)
        {
            HttpWebRequest result = null;
            // Placeholders take the product, customer and component ids, and the fourth takes the
            // method text "POST" as a path segment; the ids are inserted without escaping.
            string dir = @"https://license.zendelin.com/TestingService/rest/TestingService/activatecomponent/{0}/{1}/{2}/{3}";

            string methodType = "POST";

            // The request's own Method is not set here, so it keeps the HttpWebRequest default of
            // GET unless the caller changes it.
            result = (HttpWebRequest)WebRequest.Create(
                   string.Format(dir, productIdentifier, customerIdentifier, componentIdentifier, methodType));
            // Timeout is in milliseconds, ten seconds here, and limits the calls that get the
            // response or request stream.
            result.Timeout = 10000;

            // A null proxy leaves the request on the default proxy setting.
            if (webProxy != null)
            {
                result.Proxy = webProxy;
            }

            return result;

        }
     }
}
