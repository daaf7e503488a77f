/*
 * Pairs a reset option's label with its mode. OverviewController.ResetXml throws for any mode it
 * has no case for.
 */
namespace RendaTo.Model
{
    public class ResetXmlModel
    {
        public string Name { get; set; }
        public ResetXmlMode Mode { get; set; }
        
        public ResetXmlModel(string name, ResetXmlMode mode)
        {
            this.Name = name;
            this.Mode = mode;
        }
    }

    public enum ResetXmlMode
    {
        CurrentUser,
        AllUsers
    }
}
