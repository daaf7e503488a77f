// Stand-in for the SAP Business One client's UI API (SAPbouiCOM): the connection, the application and the user's actions.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace SAPbouiCOM
{
    public class SboGuiApi
    {
        private bool _connected;

        public void Connect(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                throw Application.Error("Connection - The connection string is not valid  [66000-84]");
            _connected = true;
        }

        public Application GetApplication(int AppId = -1)
        {
            if (!_connected)
                throw Application.Error("Connection - Not connected");
            return Application.Instance;
        }
    }

    /// <summary>
    /// The client: its open forms and its events. The Raise*/User* methods act as the user does in the client.
    /// </summary>
    public class Application
    {
        internal static readonly Application Instance = new Application();
        private readonly Dictionary<string, int> _nextSerial = new Dictionary<string, int>();

        private Application()
        {
            Forms = new Forms(this);
        }

        public Forms Forms { get; private set; }
        public Desktop Desktop { get; } = new Desktop();
        public Company Company { get; } = new Company();
        public StatusBar StatusBar { get; } = new StatusBar();
        public BoLanguages Language { get; set; } = BoLanguages.ln_English;
        public int AppId { get; } = Process.GetCurrentProcess().Id;

        /// <summary>Stand-in hook: the button the user presses in the next message box (1-based); null = the default button.</summary>
        public int? NextMessageBoxAnswer { get; set; }

        /// <summary>Stand-in hook: the text of the last message box shown.</summary>
        public string LastMessageBoxText { get; private set; }

        /// <summary>Stand-in hook: the objects the user opened through linked buttons (type, key).</summary>
        public List<KeyValuePair<BoLinkedObject, string>> OpenedLinks { get; } = new List<KeyValuePair<BoLinkedObject, string>>();

        public event _IApplicationEvents_ItemEventEventHandler ItemEvent;
        public event _IApplicationEvents_MenuEventEventHandler MenuEvent;
        public event _IApplicationEvents_FormDataEventEventHandler FormDataEvent;
        public event _IApplicationEvents_RightClickEventEventHandler RightClickEvent;
        public event _IApplicationEvents_PrintEventEventHandler PrintEvent;
        public event _IApplicationEvents_ReportDataEventEventHandler ReportDataEvent;
        public event _IApplicationEvents_ProgressBarEventEventHandler ProgressBarEvent;
        public event _IApplicationEvents_WidgetEventEventHandler WidgetEvent;
        public event _IApplicationEvents_StatusBarEventEventHandler StatusBarEvent;
        public event _IApplicationEvents_AppEventEventHandler AppEvent;

        public object CreateObject(BoCreatableObjectType Object)
        {
            return new FormCreationParams();
        }

        /// <summary>Raises the menu event; menu 6913 (user-defined fields) opens the active form's sidebar before the after event.</summary>
        public void ActivateMenuItem(string MenuUID)
        {
            Pair(before =>
            {
                if (!before && MenuUID == "6913")
                    Forms.Active?.OpenSidebar();
                var e = new SAPbouiCOM.MenuEvent { MenuUID = MenuUID, BeforeAction = before };
                return Fire(MenuEvent, h => { bool b; h(ref e, out b); return b; });
            });
        }

        public int MessageBox(string Text, int DefaultBtn = 1, string Btn1Caption = "Ok", string Btn2Caption = "", string Btn3Caption = "")
        {
            LastMessageBoxText = Text;
            var answer = NextMessageBoxAnswer ?? DefaultBtn;
            NextMessageBoxAnswer = null;
            return answer;
        }

        /// <summary>The user opens a form of the client itself (e.g. "285"): et_FORM_LOAD before and after; null when a handler cancels.</summary>
        public Form UserOpensSystemForm(string formType)
        {
            var form = Forms.Create(null, formType, true);
            if (!form.RaiseItem(BoEventTypes.et_FORM_LOAD, true))
            {
                Forms.Remove(form);
                return null;
            }
            form.Visible = true;
            form.RaiseItem(BoEventTypes.et_FORM_LOAD, false);
            return form;
        }

        /// <summary>
        /// The user enters a text into an edit field (et_VALIDATE) or picks a value of a combo box (et_COMBO_SELECT). The bound
        /// value is written; an item that affects the form mode turns OK mode into UPDATE mode. False when a handler cancels.
        /// </summary>
        public bool UserTypes(string FormUID, string ItemUID, string Text)
        {
            var form = Forms.Item(FormUID);
            var item = form.Items.Item(ItemUID);
            var combo = item.Specific as ComboBox;
            var edit = item.Specific as EditText;
            if (combo == null && edit == null || !item.Enabled)
                throw Error("Item - Can't set value on item because the item can't get focus");
            form.ActiveItem = ItemUID;
            var type = combo != null ? BoEventTypes.et_COMBO_SELECT : BoEventTypes.et_VALIDATE;
            var old = combo != null ? combo.Value : edit.Value;
            if (combo != null)
                combo.SetValue(Text);
            else
                edit.Value = Text;
            if (!form.RaiseItem(type, true, ItemUID))
            {
                if (combo != null)
                    combo.SetValue(old);
                else
                    edit.Value = old;
                return false;
            }
            if (item.AffectsFormMode && form.Mode == BoFormMode.fm_OK_MODE)
                form.Mode = BoFormMode.fm_UPDATE_MODE;
            form.RaiseItem(type, false, ItemUID);
            return true;
        }

        /// <summary>The user adds, updates, deletes or loads the form's record (et_FORM_DATA_*).</summary>
        public bool RaiseFormDataEvent(string FormUID, BoEventTypes EventType, string ObjectKey = "")
        {
            var form = Forms.Item(FormUID);
            var type = form.BusinessObject.Type;
            var done = Pair(before =>
            {
                var e = new BusinessObjectInfo
                {
                    FormUID = FormUID, FormTypeEx = form.TypeEx, EventType = EventType, BeforeAction = before, ObjectKey = ObjectKey
                };
                return Fire(FormDataEvent, h => { bool b; h(ref e, out b); return b; });
            });
            if (done && EventType == BoEventTypes.et_FORM_DATA_ADD)
                lock (_nextSerial)
                    _nextSerial[type] = NextSerialNumber(type) + 1;
            return done;
        }

        /// <summary>The user right-clicks an item of a form: et_RIGHT_CLICK before and after; false when a handler cancels.</summary>
        public bool UserRightClicks(string FormUID, string ItemUID)
        {
            Forms.Item(FormUID).Items.Item(ItemUID);
            return Pair(before =>
            {
                var e = new ContextMenuInfo
                {
                    FormUID = FormUID, ItemUID = ItemUID, EventType = BoEventTypes.et_RIGHT_CLICK, BeforeAction = before
                };
                return Fire(RightClickEvent, h => { bool b; h(ref e, out b); return b; });
            });
        }

        /// <summary>The user prints (or previews) a form; false when a handler cancels the printing.</summary>
        public bool UserPrints(string FormUID)
        {
            var e = new PrintEventInfo { FormUID = Forms.Item(FormUID).Uid };
            return Fire(PrintEvent, h => { bool b; h(ref e, out b); return b; });
        }

        /// <summary>The client collects the report data of a form for printing; false when a handler cancels.</summary>
        public bool RaiseReportDataEvent(string FormUID)
        {
            var e = new ReportDataInfo { FormUID = Forms.Item(FormUID).Uid };
            return Fire(ReportDataEvent, h => { bool b; h(ref e, out b); return b; });
        }

        /// <summary>A progress bar of the client moves on a step; false when a handler cancels.</summary>
        public bool RaiseProgressBarEvent()
        {
            var e = new ProgressBarEvent();
            return Fire(ProgressBarEvent, h => { bool b; h(ref e, out b); return b; });
        }

        /// <summary>The user acts on a cockpit widget (whose form, if it has one, has the widget's uid); false when a handler cancels.</summary>
        public bool RaiseWidgetEvent(string WidgetUID)
        {
            var e = new WidgetData { WidgetUID = WidgetUID };
            return Fire(WidgetEvent, h => { bool b; h(ref e, out b); return b; });
        }

        public void RaiseAppEvent(BoAppEventTypes EventType)
        {
            AppEvent?.Invoke(EventType);
        }

        internal void RaiseStatusBar(string text, BoStatusBarMessageType type)
        {
            StatusBarEvent?.Invoke(text, type);
        }

        internal bool RaiseItem(string formUid, SAPbouiCOM.ItemEvent e)
        {
            return Fire(ItemEvent, h => { bool b; h(formUid, ref e, out b); return b; });
        }

        internal int NextSerialNumber(string objectType)
        {
            int next;
            lock (_nextSerial)
                return _nextSerial.TryGetValue(objectType ?? "", out next) ? next : 1;
        }

        internal static COMException Error(string message)
        {
            return new COMException(message, unchecked((int)0x80004005));
        }

        /// <summary>Raises the before event, and the after event unless a handler cancelled.</summary>
        internal static bool Pair(Func<bool, bool> raise)
        {
            if (!raise(true))
                return false;
            raise(false);
            return true;
        }

        private static bool Fire<T>(T handlers, Func<T, bool> call) where T : class
        {
            var ok = true;
            if (handlers != null)
                foreach (var d in ((Delegate)(object)handlers).GetInvocationList())
                    ok &= call((T)(object)d);
            return ok;
        }
    }

    public class Company
    {
        private SAPbobsCOM.Company _di;

        public string UserName { get; set; } = Environment.UserName;
        public string Name => Di().CompanyName;
        public string DatabaseName => Path.GetFileNameWithoutExtension(Di().CompanyDB);
        public string InstallationId { get; set; } = "";

        public object GetDICompany()
        {
            return Di();
        }

        /// <summary>The company of the database that SBO_DI_DATABASE names now (the user logs on to another one when it changes).</summary>
        private SAPbobsCOM.Company Di()
        {
            lock (this)
            {
                var company = new SAPbobsCOM.Company();
                if (_di == null || _di.CompanyDB != company.CompanyDB)
                {
                    company.Connect();
                    _di = company;
                }
                return _di;
            }
        }
    }

    public class Desktop
    {
        public int Width { get; set; } = 1920;
        public int Height { get; set; } = 1040;
    }

    public class StatusBar
    {
        /// <summary>Stand-in hook: the last text shown in the status bar.</summary>
        public string LastText { get; private set; }

        public void SetText(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, BoStatusBarMessageType Type = BoStatusBarMessageType.smt_Error)
        {
            LastText = Text;
            Application.Instance.RaiseStatusBar(Text, Type);
        }
    }

    public class Menus
    {
    }
}
