// Stand-in for the SAP Business One DI API (SAPbobsCOM): the business object bridge's code/name lists.
namespace SAPbobsCOM
{
    /// <summary>
    /// Code and name lists of warehouses, items, business partners and users.
    /// </summary>
    public class SBObob
    {
        private readonly Company _company;

        internal SBObob(Company company)
        {
            _company = company;
        }

        public Recordset GetWareHouseList()
        {
            return _company.Query("SELECT WhsCode, WhsName FROM OWHS");
        }

        public Recordset GetItemList()
        {
            return _company.Query("SELECT ItemCode, ItemName FROM OITM");
        }

        /// <summary>
        /// OCRD.CardType: C customer, S supplier, L lead.
        /// </summary>
        public Recordset GetBPList(BoCardTypes CardType)
        {
            return _company.Query("SELECT CardCode, CardName FROM OCRD WHERE CardType = @p0", "CSL".Substring((int)CardType, 1));
        }

        public Recordset GetUserList()
        {
            return _company.Query("SELECT USER_CODE, U_NAME FROM OUSR");
        }
    }
}
