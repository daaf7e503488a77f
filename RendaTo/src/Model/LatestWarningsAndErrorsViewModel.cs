/*
 * Holds one display row for a warning or error. Every field is ready-made text, so NumberOfDaysAgo
 * stores a phrase rather than a count.
 */
namespace RendaTo.Model
{
    public class LatestWarningsAndErrorsViewModel
    {
        public string NumberOfDaysAgo { get; set; }
        public string Message { get; set; }
        public string Type { get; set; }

        public LatestWarningsAndErrorsViewModel(string numberOfDaysAgo, string message, string type)
        {
            this.NumberOfDaysAgo = numberOfDaysAgo;
            this.Message = message;
            this.Type = type;
        }
    }
}
