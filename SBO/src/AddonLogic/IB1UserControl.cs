using SBO.UI.Events;

namespace SBO.AddonLogic
{
    /// <summary>
    /// A part of an extended form that receives the events of its form.
    /// </summary>
    public interface IB1UserControl
    {
        void EventItem(B1ItemEvent pVal);
        void EventMenu(B1MenuEvent pVal);
        void EventFormData(B1FormDataEvent pVal);
        void EventRightClick(B1RightClickEvent pVal);
        void EventExternal(ExternalEvent pVal);
        void EventWidget(B1WidgetEvent pVal);
    }
}
