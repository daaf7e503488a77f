using System.Globalization;
using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// Wraps an edit text or a text area (extended edit text).
    /// </summary>
    public class B1EditText : B1Item
    {
        public B1EditText(Item item, B1Form form) : base(item, form)
        {
            InnerEditText = (EditText)item.Specific;
        }

        public EditText InnerEditText { get; private set; }

        public string Value { get { return InnerEditText.Value; } set { InnerEditText.Value = value; } }

        /// <summary>
        /// Gets or sets the value as a number; an empty value gives 0.
        /// </summary>
        public int ValueAsInteger
        {
            get { return string.IsNullOrEmpty(Value) ? 0 : int.Parse(Value, CultureInfo.InvariantCulture); }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public int TabOrder { get { return InnerEditText.TabOrder; } set { InnerEditText.TabOrder = value; } }

        public bool IsPassword { get { return InnerEditText.IsPassword; } set { InnerEditText.IsPassword = value; } }

        public bool AffectsFormMode { get { return InnerItem.AffectsFormMode; } set { InnerItem.AffectsFormMode = value; } }

        /// <summary>
        /// Redraws the item, e.g. after its data source was changed.
        /// </summary>
        public void Update()
        {
            InnerItem.Update();
        }
    }
}
