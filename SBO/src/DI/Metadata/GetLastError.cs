namespace SBO.DI.Metadata
{
    /// <summary>
    /// The last error of the DI API company; read it at once after the call that failed.
    /// </summary>
    internal class GetLastError
    {
        private readonly int _code;

        public GetLastError()
        {
            string message;
            Connection.SboCompany.GetLastError(out _code, out message);
            Description = message ?? string.Empty;
        }

        public string Description { get; private set; }

        public static int ErrorNumber
        {
            get { return new GetLastError()._code; }
        }

        /// <summary>
        /// "{code} - {message}", e.g. "-1120 - Ref count for this object is higher then 0".
        /// </summary>
        public static string ErrorNumberAndDescription
        {
            get
            {
                var error = new GetLastError();
                return string.Format("{0} - {1}", error._code, error.Description);
            }
        }
    }
}
