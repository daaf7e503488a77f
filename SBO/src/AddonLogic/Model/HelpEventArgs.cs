/*
 * Carries a help topic id and a BubbleEvent flag, both of which a handler can change after
 * construction.
 */
namespace SBO.AddonLogic.Model
{
    public class HelpEventArgs
    {
        public bool BubbleEvent { get; set; }
        public string TopicId { get; set; }
        

        public HelpEventArgs(bool bubbleEvent, string topicId)
        {
            BubbleEvent = bubbleEvent;
            TopicId = topicId;
        }
    }
}
