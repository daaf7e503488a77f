using System;
using SAPbouiCOM;

namespace SBO.UI.Events
{
    /// <summary>
    /// An event of a cockpit widget.
    /// </summary>
    public class B1WidgetEvent
    {
        public B1WidgetEvent(WidgetData data)
        {
            InnerEvent = data;
            BubbleEvent = true;
            try
            {
                B1Form = B1Form.GetForm(data.WidgetUID);
            }
            catch (Exception)
            {
                // The widget has no form of its own.
                B1Form = null;
            }
        }

        public WidgetData InnerEvent { get; private set; }

        /// <summary>
        /// Set to false before the action to stop the client from carrying it out.
        /// </summary>
        public bool BubbleEvent { get; set; }

        /// <summary>
        /// The open form whose UID is the widget's UID, or null.
        /// </summary>
        public B1Form B1Form { get; private set; }
    }
}
