using System.Globalization;
using SAPbouiCOM;

namespace SBO.UI.FormItems
{
    /// <summary>
    /// Wraps a user data source of a form.
    /// </summary>
    public class B1UserDataSource
    {
        public B1UserDataSource(UserDataSource userDataSource)
        {
            InnerUserDataSource = userDataSource;
        }

        public UserDataSource InnerUserDataSource { get; private set; }

        public string Uid { get { return InnerUserDataSource.UID; } }

        public string ValueAsString { get { return InnerUserDataSource.ValueEx; } set { InnerUserDataSource.ValueEx = value; } }

        /// <summary>
        /// Gets or sets the value as a number; an empty value gives 0.
        /// </summary>
        public int ValueAsInteger
        {
            get { return string.IsNullOrEmpty(ValueAsString) ? 0 : int.Parse(ValueAsString, CultureInfo.InvariantCulture); }
            set { ValueAsString = value.ToString(CultureInfo.InvariantCulture); }
        }
    }
}
