/*
 * Wraps a client combo box item, exposing its tab order and letting callers replace its whole list
 * of valid values.
 */
using System.Collections.Generic;
using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// Wraps a combo box.
    /// </summary>
    public class B1ComboBox : B1Item
    {
        public B1ComboBox(Item item, B1Form form) : base(item, form)
        {
            InnerComboBox = (ComboBox)item.Specific;
        }

        public ComboBox InnerComboBox { get; private set; }

        public int TabOrder { get { return InnerComboBox.TabOrder; } set { InnerComboBox.TabOrder = value; } }

        /// <summary>
        /// Replaces the valid values of the combo box.
        /// </summary>
        /// <param name="values">Value to description.</param>
        public void SetValidValues(IDictionary<string, string> values)
        {
            ValidValues validValues = InnerComboBox.ValidValues;
            // Removing index 0 until the count reaches zero clears a list of any size, so an empty
            // dictionary leaves the combo box with no values.
            while (validValues.Count > 0)
            {
                validValues.Remove(0, BoSearchKey.psk_Index);
            }
            foreach (KeyValuePair<string, string> value in values)
            {
                // Values are added in the dictionary's enumeration order.
                validValues.Add(value.Key, value.Value);
            }
        }
    }
}
