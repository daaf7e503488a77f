/*
 * Event adapter and opener for SAP forms that host a WebBrowser control. EventItem handles only
 * forms of its own type. It looks up the .NET form registered under the SAP form's unique id and
 * passes resize and activate events to it, and a close event goes to DotNetForm.FormClosed. The
 * static OpenForm overloads create a WebBrowser and have it open a SAP form of this type with the
 * given title, size, border, position and state.
 */
using SAPbouiCOM;
using SBO.AddonLogic.Model;
using SBO.UI;
using SBO.UI.Events;

namespace SBO.AddonLogic.View
{
    public class WebBrowserForm : ModuleFormAdapter
    {
        #region Static Vars

        public const string FormType = "BOY_SBO_WEBFORM";

        #endregion
        
        #region Constructor

        public WebBrowserForm(AddonData addonData) : base(addonData)
        {
        }

        #endregion

        #region GUI Event

        public override void EventItem(B1ItemEvent pVal, B1Form eventForm)
        {
            base.EventItem(pVal, eventForm);

            // Other form types pass through after the base handling.
            if (pVal.FormTypeEx == FormType)
            {
                //Form resized
                if (pVal.EventType == BoEventTypes.et_FORM_RESIZE)
                {
                    // Returns null when no .NET form is registered under this unique id, so the
                    // event is then ignored.
                    var form = DotNetForm.GetFormsByUniqueId(eventForm.UniqueID);
                    if (form != null)
                        form.Resized();
                }

                //Form activated
                if (pVal.EventType == BoEventTypes.et_FORM_ACTIVATE)
                {
                    var form = DotNetForm.GetFormsByUniqueId(eventForm.UniqueID);
                    if (form != null)
                        form.Active();
                }
                
                // Lets DotNetForm drop whatever it holds for this unique id once the SAP form
                // closes.
                if (pVal.EventType == BoEventTypes.et_FORM_CLOSE)
                {
                    DotNetForm.FormClosed(eventForm.UniqueID);
                }
            }
        }

        #endregion

        /// <summary>
        /// Always opens with the medium embedded-video type, no title and a fixed, centered,
        /// restored window of 655 by 519, which is 15 wider and 39 taller than the 640 by 480
        /// player that type embeds.
        /// </summary>
        public static void OpenFormEmbeddedYouTube(string content, ContentType contentType = ContentType.EmbeddedYouTubeVideoMedium)
        {
            OpenForm(content, ContentType.EmbeddedYouTubeVideoMedium, string.Empty, 655,519, BoFormBorderStyle.fbs_Fixed,
                DefaultWindowPosition.Centered, BoFormStateEnum.fs_Restore);
        }

        /// <summary>
        /// Leaves script errors unsuppressed, because the WebBrowser constructor defaults that flag
        /// to false.
        /// </summary>
        public static void OpenForm(string content, ContentType contentType, string formTitle, int width, int height,
            BoFormBorderStyle boFormBorderStyle, DefaultWindowPosition defaultWindowPosition,
            BoFormStateEnum formState)
        {
            var control = new WebBrowser(content, contentType);
            control.OpenForm(FormType, formTitle, width, height, boFormBorderStyle, defaultWindowPosition, formState);
        }

        /// <summary>
        /// Same as the overload above, but passes suppressScriptErrors through to the browser.
        /// </summary>
        public static void OpenForm(string content, ContentType contentType, string formTitle, int width, int height,
            BoFormBorderStyle boFormBorderStyle, DefaultWindowPosition defaultWindowPosition,
            BoFormStateEnum formState, bool suppressScriptErrors)
        {
            var control = new WebBrowser(content, contentType, suppressScriptErrors);
            control.OpenForm(FormType, formTitle, width, height, boFormBorderStyle, defaultWindowPosition, formState);
        }
    }
}
