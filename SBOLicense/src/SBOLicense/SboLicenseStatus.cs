/*
 * Enumerates the possible results of a license check.
 */
namespace SBOLicense
{
	/// <summary>
	/// Members take implicit integer values in declaration order, so InvalidStructure is zero.
	/// </summary>
	public enum SboLicenseStatus{InvalidStructure, UserNotAssignedLicense, InvalidNumberOfAssignedUsers, InvalidProductId, InvalidCustomerIdentifier, LicenseExpired, NotValid, Valid, LicenseDoesNotExist, Timeout, InvalidData, MaintenanceExpired, AccessGranted}
}
