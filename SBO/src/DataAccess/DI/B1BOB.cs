/*
 * Returns the DI API bridge's warehouse, item, business partner and user lists as B1Recordsets.
 * Every call gets a new SBObob from the current company through Bridge, so no bridge is kept
 * between calls.
 */
using SAPbobsCOM;
using SBO.DI;

namespace SBO.DataAccess.DI
{
    /// <summary>
    /// The key lists of the DI API's business object bridge (SBObob), as B1Recordsets.
    /// </summary>
    public class B1BOB
    {
        public B1Recordset GetWareHouseList()
        {
            return new B1Recordset(Bridge.GetWareHouseList());
        }

        public B1Recordset GetItemList()
        {
            return new B1Recordset(Bridge.GetItemList());
        }

        public B1Recordset GetBpList(BoCardTypes cardType)
        {
            return new B1Recordset(Bridge.GetBPList(cardType));
        }

        public B1Recordset GetUserList()
        {
            return new B1Recordset(Bridge.GetUserList());
        }

        private static SBObob Bridge
        {
            get { return (SBObob)Connection.SboCompany.GetBusinessObject(BoObjectTypes.BoBridge); }
        }
    }
}
