// Stand-in for the SAP Business One client's UI API (SAPbouiCOM): the event objects and handler types the client raises.
namespace SAPbouiCOM
{
    public delegate void _IApplicationEvents_ItemEventEventHandler(string FormUID, ref ItemEvent pVal, out bool BubbleEvent);
    public delegate void _IApplicationEvents_MenuEventEventHandler(ref MenuEvent pVal, out bool BubbleEvent);
    public delegate void _IApplicationEvents_FormDataEventEventHandler(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);
    public delegate void _IApplicationEvents_RightClickEventEventHandler(ref ContextMenuInfo eventInfo, out bool BubbleEvent);
    public delegate void _IApplicationEvents_PrintEventEventHandler(ref PrintEventInfo eventInfo, out bool BubbleEvent);
    public delegate void _IApplicationEvents_ReportDataEventEventHandler(ref ReportDataInfo eventInfo, out bool BubbleEvent);
    public delegate void _IApplicationEvents_ProgressBarEventEventHandler(ref ProgressBarEvent pVal, out bool BubbleEvent);
    public delegate void _IApplicationEvents_WidgetEventEventHandler(ref WidgetData pWidgetData, out bool BubbleEvent);
    public delegate void _IApplicationEvents_StatusBarEventEventHandler(string Text, BoStatusBarMessageType MessageType);
    public delegate void _IApplicationEvents_AppEventEventHandler(BoAppEventTypes EventType);

    /// <summary>
    /// Carries fewer fields than the client's item event, which also gives the column, the pressed
    /// character and whether the action succeeded.
    /// </summary>
    public class ItemEvent
    {
        public string FormTypeEx { get; internal set; }
        public string ItemUID { get; internal set; } = "";
        public int Row { get; internal set; } = -1;
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public int FormMode { get; internal set; }
    }

    public class MenuEvent
    {
        public string MenuUID { get; internal set; }
        public bool BeforeAction { get; internal set; }
    }

    public class BusinessObjectInfo
    {
        public string FormUID { get; internal set; }
        public string FormTypeEx { get; internal set; }
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public string ObjectKey { get; internal set; }
    }

    public class ContextMenuInfo
    {
        public string FormUID { get; internal set; }
        public string ItemUID { get; internal set; } = "";
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
    }

    public class PrintEventInfo
    {
        public string FormUID { get; internal set; }
    }

    public class ReportDataInfo
    {
        public string FormUID { get; internal set; }
    }

    /// <summary>
    /// Empty in this stub; the client's progress bar event has its event type and BeforeAction.
    /// </summary>
    public class ProgressBarEvent
    {
    }

    public class WidgetData
    {
        public string WidgetUID { get; internal set; }
    }
}
