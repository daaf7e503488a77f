/*
 * Describes the help shown for one item on a form: the item's UID, a header, a message, a link for
 * more information and an extra source path.
 */
namespace SBO.AddonLogic.Model
{
    public class HelpButtonItem
    {
        public HelpButtonItem(string itemUid, string header, string message, string moreInformationLink, string imagePath)
        {
            ItemUid = itemUid;
            Header = header;
            Message = message;
            MoreInformationLink = moreInformationLink;
            // The constructor's imagePath argument is stored under the name AdditionalSource.
            AdditionalSource = imagePath;
        }

        public string ItemUid { get; private set; }

        public string Header { get; private set; }

        public string Message { get; private set; }

        public string MoreInformationLink { get; private set; }

        public string AdditionalSource { get; private set; }
    }
}
