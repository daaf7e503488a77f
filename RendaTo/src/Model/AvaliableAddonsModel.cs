/*
 * Describes one add-on: its display name, the identifier used for registry lookups, and its
 * folder.
 */
namespace RendaTo.Model
{
    public class AvaliableAddonsModel
    {
        public string Name { get; set; }
        public string AddonId { get; set; }
        public string FolderPath { get; set; }

        /// <summary>
        /// Arguments come as name, folderPath, addonId, which is not the property order.
        /// </summary>
        public AvaliableAddonsModel(string name, string folderPath, string addonId)
        {
            this.Name = name;
            this.FolderPath = folderPath;
            this.AddonId = addonId;
        }
    }
}
