using SAPbouiCOM;
using SBO.UI.FormItems;

namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The user data sources of a form.
    /// </summary>
    public class UserDatasourceCollection : FormItemCollection
    {
        public UserDatasourceCollection(B1Form form) : base(form)
        {
        }

        public int Count { get { return Form.InnerFormUserDataSources.Count; } }

        public B1UserDataSource this[int index] { get { return new B1UserDataSource(Form.InnerFormUserDataSources.Item(index)); } }

        public B1UserDataSource this[string uid] { get { return new B1UserDataSource(Form.InnerFormUserDataSources.Item(uid)); } }

        /// <summary>
        /// Adds a user data source with the client's default length.
        /// </summary>
        public B1UserDataSource Add(string uid, BoDataType dataType)
        {
            return new B1UserDataSource(Form.InnerFormUserDataSources.Add(uid, dataType));
        }

        /// <summary>
        /// Adds a user data source.
        /// </summary>
        public B1UserDataSource Add(string uid, BoDataType dataType, int length)
        {
            return new B1UserDataSource(Form.InnerFormUserDataSources.Add(uid, dataType, length));
        }
    }
}
