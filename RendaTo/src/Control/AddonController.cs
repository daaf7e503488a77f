/*
 * Translates internal add-on identifiers into display names through one stateless lookup. Any
 * identifier that is not listed falls through to the default case and comes back unchanged, so the
 * caller can always show whatever is returned.
 */
using RendaTo.Model;

namespace RendaTo.Control
{
	public class AddonController
	{
        /// <summary>
        /// Matching is exact and case-sensitive: "BOY_TOOLBOX" gives "Toolbox", but "boy_toolbox"
        /// is returned as is. Identifiers that differ only by the _X64 suffix get separate labels.
        /// </summary>
        public string GetHumanAddonName(string addonName)
        {
            switch (addonName)
            {
                case "BOY_USABILITY":
                    return "B1 Usability Package";
                case "BOY_USABILITY_X64":
                    return "B1 Usability Package (64 Bit)";
                case "BOY_MAILCHIMP":
                    return "Mailchimp";
                case "BOY_60_AddAndEditMenus":
                    return "Add and Edit Menus";
                case "BOY_85_B1PRINT":
                    return "B1 Print and Delivery";
                case "BOY_B1TESTER":
                    return "B1Tester";
                case "BOY_DEFAUL_DATA":
                    return "Default Data";
                case "BOY_E7_B1DB":
                    return "DashBoard";
                case "BOY_FUNCTION_BUTTONS":
                    return "Function Buttons";
                case "BOY_I7_RCMC":
                    return "Right click menu creator";
                case "BOY_IPT":
                    return "Item Placement Tool";
                case "BOY_MANDATORY_FIELDS":
                    return "Mandatory Fields";
                case "BOY_MDM":
                    return "Master Data Manager";
                case "BOY_QUICKCREATE":
                    return "Quick Create";
                case "BOY_RECURRING_INVOICES":
                    return "Recurring Invoices";
                case "BOY_TOOLBOX":
                    return "Toolbox";
                // A null argument also lands here and is returned as null.
                default:
                    return addonName;
            }
        }
	}
}
