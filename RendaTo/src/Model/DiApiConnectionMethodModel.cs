/*
 * Describes one selectable connection method: the method itself, its label, and the FileLocation
 * paired with it for the current user or for all users.
 */
using RendaTo.Control;

namespace RendaTo.Model
{
    public enum DiApiConnectionMethod
    {
        Cookie, //Default
        CompanySetApplication,
        ApplicationGetCompany
    }
    
    public class DiApiConnectionMethodModel
    {
        public DiApiConnectionMethod Method { get; set; }
        public FileLocation Location { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Starts false for every new instance; nothing here sets it to true.
        /// </summary>
        public bool ActiveSelection { get; set; }

        public DiApiConnectionMethodModel(DiApiConnectionMethod method, string name, FileLocation location)
        {
            this.Method = method;
            this.Name = name;
            this.Location = location;
            this.ActiveSelection = false;
        }
    }
}
