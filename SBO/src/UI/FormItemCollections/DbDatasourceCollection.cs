using SBO.UI.FormItems;

namespace SBO.UI.FormItemCollections
{
    /// <summary>
    /// The DB data sources (bound tables) of a form.
    /// </summary>
    public class DbDatasourceCollection : FormItemCollection
    {
        public DbDatasourceCollection(B1Form form) : base(form)
        {
        }

        /// <summary>
        /// Gets the data source of the given table; throws when the form has none.
        /// </summary>
        public B1DbDataSource this[string tableName] { get { return new B1DbDataSource(Form.InnerFormDbDataSources.Item(tableName)); } }
    }
}
