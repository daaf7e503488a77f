// Stand-in for the SAP Business One DI API (SAPbobsCOM): the enumerations the code uses, with SAP's values.
namespace SAPbobsCOM
{
    public enum BoObjectTypes
    {
        oBusinessPartners = 2,
        oInvoices = 13,
        oCreditNotes = 14,
        oDeliveryNotes = 15,
        oReturns = 16,
        oOrders = 17,
        oPurchaseInvoices = 18,
        oPurchaseCreditNotes = 19,
        oPurchaseDeliveryNotes = 20,
        oPurchaseReturns = 21,
        oPurchaseOrders = 22,
        oQuotations = 23,
        oDrafts = 112,
        oUserKeys = 193,
        oDownPayments = 203,
        oPurchaseDownPayments = 204,
        oUserObjectsMD = 206,
        BoRecordset = 300,
        BoBridge = 305
    }

    public enum BoCardTypes
    {
        cSupplier = 1
    }

    public enum BoDataServerTypes
    {
        dst_DB_2 = 2,
        dst_SYBASE = 3,
        dst_MAXDB = 5,
        dst_HANADB = 9,
        dst_MSSQL2016 = 10
    }

    public enum BoUDOObjType
    {
        boud_MasterData = 1,
        boud_Document = 3
    }

    /// <summary>
    /// Stored as 'N' / 'Y' in the database.
    /// </summary>
    public enum BoYesNoEnum
    {
        tNO = 0,
        tYES = 1
    }

    public enum RecordsetXMLModeEnum
    {
        rxmData = 0
    }
}
