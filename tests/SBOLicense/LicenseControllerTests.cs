/*
 * Tests LicenseController's static helpers directly, without a server: turning license data into a
 * status and reason, validating a license against version, product, user, customer and allowed
 * names, component status changes, the prebuilt special results and the activation request. Reason
 * texts and format strings are passed in by the caller, so the tests can see which one a failure
 * picked.
 */
using System;
using System.Collections.Generic;
using System.Net;
using SBO.AddonLogic;
using SBOLicense;
using Xunit;

namespace Tests.SBOLicense
{
    public class LicenseControllerTests
    {
        private static License Decrypt(string data, out List<string> warnings)
        {
            // The four strings are the reason texts for each kind of decryption failure; the tests
            // here reach "empty" and "malformed".
            return LicenseController.DecryptLicenseData(data, out warnings, "empty", "malformed", "schema", "parse");
        }

        [Fact]
        public void DecryptLicenseData_EmptyDataIsNotValidAndDataThatIsNoXmlIsInvalidStructure()
        {
            List<string> warnings;
            License license = Decrypt(string.Empty, out warnings);
            // Empty input gives NotValid with the "empty" reason and one warning.
            Assert.Equal(new object[] { SboLicenseStatus.NotValid, "empty", 1 }, new object[] { license.Status, license.InvalidReasonText, warnings.Count });
            // Base64 data that does not decrypt to license XML gives InvalidStructure with the
            // "malformed" reason.
            license = Decrypt(Convert.ToBase64String(new byte[16] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 }), out warnings);
            Assert.Equal(new object[] { SboLicenseStatus.InvalidStructure, "malformed", 1 }, new object[] { license.Status, license.InvalidReasonText, warnings.Count });
        }

        private static void Validate(License license, string user, List<string> validNames)
        {
            // Placeholders in these format strings are filled with the values compared, as the
            // "from {0} to {1}" reason below shows.
            LicenseController.ValidateLicense(license, new Version(1, 0, 0, 0), "PRODUCT", user, "CUSTOMER", validNames,
                "version {0} {1}", "databases", "from {0} to {1}", "user {0}", "customer {0} {1}", "product {0} {1}", "users {0} {1}");
        }

        [Fact]
        public void ValidateLicense_ExpiredWindow_IsLicenseExpiredWithFormattedReason()
        {
            // A result the library itself creates: its window is never set, so it lies in the past.
            License license = LicenseController.CreateNotValidLicense("start");
            Validate(license, "manager", new List<string> { "manager" });
            Assert.Equal(SboLicenseStatus.LicenseExpired, license.Status);
            // Both ends of the unset window format as 00010101.
            Assert.Equal("from 00010101 to 00010101", license.InvalidReasonText);
            // After this failed validation, IsLicenseValidated reports false.
            Assert.False(LicenseController.IsLicenseValidated());
        }

        [Fact]
        public void ComponentStatus_FollowsValidationAndExpiry()
        {
            License license = LicenseController.CreateNotValidLicense("start");
            LicenseComponent component = new LicenseComponent();
            license.Components.Add("COMP", component);

            // A component validated with true counts as valid; marking it expired makes it
            // invalid.
            LicenseController.ValidateComponent(component, true);
            Assert.True(LicenseController.IsComponentValid("COMP", license));
            LicenseController.SetComponentAsExpired(component);
            Assert.False(LicenseController.IsComponentValid("COMP", license));
            // Validating with false sets UserNotAssignedLicense, and a component name missing from
            // the license is never valid.
            LicenseController.ValidateComponent(component, false);
            Assert.Equal(SboLicenseStatus.UserNotAssignedLicense, component.Status);
            Assert.False(LicenseController.IsComponentValid("OTHER", license));
        }

        [Fact]
        public void SpecialResults_CarryTheirStatusAndReason()
        {
            Assert.Equal(SboLicenseStatus.LicenseDoesNotExist, LicenseController.CreateLicenseDoesNotExistLicense("none").Status);
            Assert.Equal("late", LicenseController.CreateTimeoutLicense("late").InvalidReasonText);
            License temporary = LicenseController.CreateTemporaryValidLicense();
            Assert.True(temporary.IsLicenseTemporary);
            Assert.Equal(SboLicenseStatus.Valid, temporary.Status);

            // A timeout turns the temporary valid result into NotValid.
            LicenseController.SetLicenseAsTimedOut(temporary);
            Assert.Equal(SboLicenseStatus.NotValid, temporary.Status);
            // An exception makes its message the reason and clears the temporary flag.
            LicenseController.SetLicenseAsFailedByException(new InvalidOperationException("boom"), temporary);
            Assert.False(temporary.IsLicenseTemporary);
            Assert.Equal("boom", temporary.InvalidReasonText);
        }

        [Fact]
        public void GetActivateComponentRequest_BuildsThePostAddress()
        {
            // The address ends with the three path parts in order plus POST, and the request
            // timeout is 10000 ms.
            HttpWebRequest request = LicenseController.GetActivateComponentRequest("P", "C", "K", null);
            Assert.EndsWith("/activatecomponent/P/C/K/POST", request.RequestUri.AbsoluteUri);
            Assert.Equal(10000, request.Timeout);
        }
    }
}
