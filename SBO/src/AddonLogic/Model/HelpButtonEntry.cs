/*
 * Groups the help items for one form type. The list starts empty, and callers can still add to it
 * because only the property setter is private.
 */
using System.Collections.Generic;

namespace SBO.AddonLogic.Model
{
    public class HelpButtonEntry
    {
        public HelpButtonEntry(string formType)
        {
            FormType = formType;
            HelpButtonItems = new List<HelpButtonItem>();
        }

        public string FormType { get; private set; }

        public List<HelpButtonItem> HelpButtonItems { get; private set; }
    }
}
