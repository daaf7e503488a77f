// Stand-in for the SAP Business One DI API (SAPbobsCOM): a business partner, read from OCRD.
namespace SAPbobsCOM
{
    /// <summary>
    /// A business partner; GetByKey loads it from OCRD (BillToState is OCRD.State1).
    /// </summary>
    public class BusinessPartners
    {
        private readonly Company _company;

        internal BusinessPartners(Company company)
        {
            _company = company;
            CardCode = Country = BillToState = string.Empty;
        }

        public string CardCode { get; set; }
        public string Country { get; set; }
        public string BillToState { get; set; }

        public bool GetByKey(string CardCode)
        {
            var bp = _company.Query("SELECT CardCode, Country, State1 FROM OCRD WHERE CardCode = @p0", CardCode);
            if (bp.RecordCount == 0)
            {
                _company.Fail(-1, "No business partner " + CardCode);
                return false;
            }
            this.CardCode = bp.Value(0).ToString();
            Country = bp.Value(1).ToString();
            BillToState = bp.Value(2).ToString();
            return true;
        }
    }
}
