/*
 * Carries the result of a database connection test: whether a connection could be made and, if it
 * could not, the error message to show.
 */
namespace SBO.AddonLogic.Model
{
    public class DatabaseInformationConnectionResult
    {
        public DatabaseInformationConnectionResult(bool canConnect, string errorMessage)
        {
            CanConnect = canConnect;
            ErrorMessage = errorMessage;
        }

        public bool CanConnect { get; private set; }

        public string ErrorMessage { get; private set; }
    }
}
