/*
 * Translates a DI API marketing document type into the name of its header table with one switch
 * over fourteen object types, keeping no state and needing no order of calls. Sales and purchase
 * types map to different tables, e.g. oInvoices gives OINV while oPurchaseInvoices gives OPCH. Any
 * other type throws instead of returning null, so a caller always either gets a table name or gets
 * an exception.
 */
using System;
using SAPbobsCOM;

namespace SBO.DI.B1BusinessObjects
{
    /// <summary>
    /// Facts about marketing documents.
    /// </summary>
    public static class Documents
    {
        /// <summary>
        /// The header table of a marketing document type, e.g. oInvoices gives OINV.
        /// </summary>
        public static string GetTableNameFromDocumentType(BoObjectTypes documentType)
        {
            switch (documentType)
            {
                case BoObjectTypes.oInvoices:
                    return "OINV";
                case BoObjectTypes.oCreditNotes:
                    return "ORIN";
                case BoObjectTypes.oDeliveryNotes:
                    return "ODLN";
                case BoObjectTypes.oReturns:
                    return "ORDN";
                case BoObjectTypes.oOrders:
                    return "ORDR";
                case BoObjectTypes.oPurchaseInvoices:
                    return "OPCH";
                case BoObjectTypes.oPurchaseCreditNotes:
                    return "ORPC";
                case BoObjectTypes.oPurchaseDeliveryNotes:
                    return "OPDN";
                case BoObjectTypes.oPurchaseReturns:
                    return "ORPD";
                case BoObjectTypes.oPurchaseOrders:
                    return "OPOR";
                case BoObjectTypes.oQuotations:
                    return "OQUT";
                case BoObjectTypes.oDrafts:
                    return "ODRF";
                case BoObjectTypes.oDownPayments:
                    return "ODPI";
                case BoObjectTypes.oPurchaseDownPayments:
                    return "ODPO";
                // Reached for every BoObjectTypes value not listed above, e.g. oBusinessPartners;
                // the exception names the parameter and carries the value that was passed, so the
                // failing type shows up in the message.
                default:
                    throw new ArgumentOutOfRangeException("documentType", documentType, "Not a marketing document type");
            }
        }
    }
}
