// Stand-in for the SAP Business One client's UI API (SAPbouiCOM): one open form of the client.
using System.Collections.Generic;

namespace SAPbouiCOM
{
    /// <summary>
    /// An open form. Every member of a closed form throws COMException("Form - Invalid Form"), as the client does.
    /// Close, Resize and Select also act as the user does (they raise the client's events).
    /// </summary>
    public class Form
    {
        private const int FrameWidth = 16;
        private readonly Application _app;
        private string _title = "", _activeItem = "", _defButton = "";
        private int _left, _top, _width = 300, _height = 300, _supportedModes = -1, _paneLevel;
        private bool _visible, _autoManaged, _closing;
        private BoFormMode _mode = BoFormMode.fm_OK_MODE;
        private BoFormStateEnum _state = BoFormStateEnum.fs_Restore;
        private BoFormBorderStyle _borderStyle = BoFormBorderStyle.fbs_Sizable;
        private readonly Items _items;
        private readonly DataSource _dataSources;
        private readonly BusinessObject _businessObject;
        private readonly DataBrowser _dataBrowser = new DataBrowser();
        private readonly FormSettings _settings = new FormSettings();
        private readonly ChooseFromListCollection _chooseFromLists = new ChooseFromListCollection();
        private readonly Menus _menu = new Menus();

        internal Form(Application app, string uid, string type, int count, bool system)
        {
            _app = app;
            Uid = uid;
            Type = type;
            Count = count;
            IsSystemForm = system;
            _items = new Items(this);
            _dataSources = new DataSource(this);
            _businessObject = new BusinessObject(app);
        }

        internal string Uid { get; }
        internal string Type { get; }
        internal int Count { get; }
        internal bool IsSystemForm { get; }
        internal bool IsClosed { get; set; }
        internal bool IsShown => _visible;
        internal string SidebarUid { get; set; } = "";

        private int FrameHeight => _borderStyle == BoFormBorderStyle.fbs_FixedNoTitle ? 16 : 38;

        public string UniqueID => Get(Uid);
        public string TypeEx => Get(Type);
        public int TypeCount => Get(Count);
        public bool IsSystem => Get(IsSystemForm);
        /// <summary>
        /// Always false in this stub, whereas the client reports whether the form is modal.
        /// </summary>
        public bool Modal => Get(false);
        public string UDFFormUID => Get(SidebarUid);
        public bool Selected => Get(_app.Forms.IsActive(this));
        public BoFormBorderStyle BorderStyle => Get(_borderStyle);
        public Items Items => Get(_items);
        public DataSource DataSources => Get(_dataSources);
        public ChooseFromListCollection ChooseFromLists => Get(_chooseFromLists);
        public Menus Menu => Get(_menu);
        public FormSettings Settings => Get(_settings);
        public BusinessObject BusinessObject => Get(_businessObject);
        public DataBrowser DataBrowser => Get(_dataBrowser);

        public string Title { get { return Get(_title); } set { Check(); _title = value ?? ""; } }
        public int Left { get { return Get(_left); } set { Check(); _left = value; } }
        public int Top { get { return Get(_top); } set { Check(); _top = value; } }
        public int Width { get { return Get(_width); } set { Check(); _width = value; } }
        public int Height { get { return Get(_height); } set { Check(); _height = value; } }
        public int ClientWidth { get { return Get(_width - FrameWidth); } set { Check(); _width = value + FrameWidth; } }
        public int ClientHeight { get { return Get(_height - FrameHeight); } set { Check(); _height = value + FrameHeight; } }
        public bool AutoManaged { get { return Get(_autoManaged); } set { Check(); _autoManaged = value; } }
        public int SupportedModes { get { return Get(_supportedModes); } set { Check(); _supportedModes = value; } }
        public int PaneLevel { get { return Get(_paneLevel); } set { Check(); _paneLevel = value; } }
        public string DefButton { get { return Get(_defButton); } set { Check(); _defButton = value ?? ""; } }
        public BoFormStateEnum State { get { return Get(_state); } set { Check(); _state = value; } }

        /// <summary>Any number is kept (the code uses 7 for the history mode); auto-managed items follow the mode.</summary>
        public BoFormMode Mode
        {
            get { return Get(_mode); }
            set
            {
                Check();
                _mode = value;
                if (_autoManaged)
                    foreach (var item in _items.All)
                        item.ApplyMode(ModeFlag);
            }
        }

        public string ActiveItem
        {
            get { return Get(_activeItem); }
            set
            {
                Check();
                _activeItem = _items.Item(value).UniqueID;
            }
        }

        /// <summary>Showing a form makes it the active form.</summary>
        public bool Visible
        {
            get { return Get(_visible); }
            set
            {
                Check();
                _visible = value;
                if (value)
                    _app.Forms.Activate(this);
                else
                    _app.Forms.Leave(this);
            }
        }

        internal int ModeFlag
        {
            get
            {
                switch (_mode)
                {
                    case BoFormMode.fm_OK_MODE:
                    case BoFormMode.fm_UPDATE_MODE:
                        return (int)BoAutoFormMode.afm_Ok;
                    case BoFormMode.fm_ADD_MODE:
                        return (int)BoAutoFormMode.afm_Add;
                    case BoFormMode.fm_FIND_MODE:
                        return (int)BoAutoFormMode.afm_Find;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>The user (or the code) brings the form to the front.</summary>
        public void Select()
        {
            Check();
            _app.Forms.Activate(this);
        }

        /// <summary>
        /// Closes the form as the client does: et_FORM_CLOSE before (a handler may cancel) and after, then et_FORM_UNLOAD
        /// before, the form is gone, et_FORM_UNLOAD after.
        /// </summary>
        public void Close()
        {
            Check();
            if (_closing)
                return;
            _closing = true;
            try
            {
                if (!RaiseItem(BoEventTypes.et_FORM_CLOSE, true))
                    return;
                RaiseItem(BoEventTypes.et_FORM_CLOSE, false);
                RaiseItem(BoEventTypes.et_FORM_UNLOAD, true);
                if (!IsClosed)
                    _app.Forms.Remove(this);
                RaiseItem(BoEventTypes.et_FORM_UNLOAD, false);
            }
            finally
            {
                _closing = false;
            }
        }

        /// <summary>Gives the form a new size and raises et_FORM_RESIZE.</summary>
        public void Resize(int lWidth, int lHeight)
        {
            Check();
            _width = lWidth;
            _height = lHeight;
            RaiseBoth(BoEventTypes.et_FORM_RESIZE);
        }

        /// <summary>
        /// Update, Freeze, ResetMenuStatus and EnableMenu only check that the form is open in this
        /// stub; in the client, Freeze suspends and resumes drawing and EnableMenu turns a menu
        /// entry of the form on or off.
        /// </summary>
        public void Update()
        {
            Check();
        }

        public void Freeze(bool newVal)
        {
            Check();
        }

        public void ResetMenuStatus()
        {
            Check();
        }

        public void EnableMenu(string MenuUID, bool EnableFlag)
        {
            Check();
        }

        public string GetAsXML()
        {
            Check();
            return FormXml.Save(this);
        }

        /// <summary>The form's user-defined fields open in a sidebar form of type "-" + its type, once.</summary>
        internal void OpenSidebar()
        {
            if (SidebarUid == "")
                SidebarUid = _app.UserOpensSystemForm("-" + Type)?.Uid ?? "";
        }

        internal void Init(BoFormBorderStyle borderStyle, string objectType)
        {
            _borderStyle = borderStyle;
            _businessObject.Type = objectType ?? "";
        }

        /// <summary>
        /// A click on an item (or a matrix cell): et_CLICK / et_DOUBLE_CLICK, then et_ITEM_PRESSED,
        /// then the client's own action: button "1" turns ADD/UPDATE mode into OK mode and closes the form in OK mode,
        /// button "2" closes it, a linked button opens its object. A handler that cancels the before event stops it.
        /// </summary>
        internal void UserClicks(Item item, BoCellClickType clickType, int row)
        {
            Check();
            var uid = item.UniqueID;
            var type = clickType == BoCellClickType.ct_Double ? BoEventTypes.et_DOUBLE_CLICK : BoEventTypes.et_CLICK;
            if (!RaiseItem(type, true, uid, row))
                return;
            if (row > 0)
                (item.Specific as Matrix)?.SelectRow(row, true, false);
            if (item.Specific is EditText || item.Specific is ComboBox)
                _activeItem = uid;
            RaiseItem(type, false, uid, row);
            if (type != BoEventTypes.et_CLICK || IsClosed || item.Specific is EditText || item.Specific is ComboBox || item.Specific is StaticText)
                return;
            var mode = _mode;
            if (!RaiseItem(BoEventTypes.et_ITEM_PRESSED, true, uid, row, mode) || IsClosed)
                return;
            var button = item.Type == BoFormItemTypes.it_BUTTON;
            if (button && uid == "1" && (mode == BoFormMode.fm_ADD_MODE || mode == BoFormMode.fm_UPDATE_MODE))
                Mode = BoFormMode.fm_OK_MODE;
            var link = item.Specific as LinkedButton;
            if (link != null)
                _app.OpenedLinks.Add(new KeyValuePair<BoLinkedObject, string>(link.LinkedObject, (_items.Find(item.LinkTo)?.Specific as EditText)?.Value ?? ""));
            RaiseItem(BoEventTypes.et_ITEM_PRESSED, false, uid, row, mode);
            if (button && !IsClosed && (uid == "2" || uid == "1" && mode == BoFormMode.fm_OK_MODE))
                Close();
        }

        internal void RaiseBoth(BoEventTypes type)
        {
            RaiseItem(type, true);
            RaiseItem(type, false);
        }

        internal bool RaiseItem(BoEventTypes type, bool before, string itemUid = "", int row = -1, BoFormMode? mode = null)
        {
            var e = new ItemEvent
            {
                FormTypeEx = Type, ItemUID = itemUid ?? "", Row = row, EventType = type, BeforeAction = before, FormMode = (int)(mode ?? _mode)
            };
            return _app.RaiseItem(Uid, e);
        }

        internal void Check()
        {
            if (IsClosed)
                throw Application.Error("Form - Invalid Form");
        }

        private T Get<T>(T value)
        {
            Check();
            return value;
        }
    }

    public class FormSettings
    {
        public bool Enabled { get; set; }
        public bool EnableRowFormat { get; set; }
        public string MatrixUID { get; set; } = "";
    }

    public class DataBrowser
    {
        public string BrowseBy { get; set; } = "";
    }

    /// <summary>The form's business object; the next serial number grows with every record the user adds.</summary>
    public class BusinessObject
    {
        private readonly Application _app;

        internal BusinessObject(Application app)
        {
            _app = app;
        }

        public string Type { get; internal set; } = "";

        /// <summary>
        /// Series is ignored in this stub and the number counts per object type only, starting at 1
        /// and growing after each added record; the client returns the next number of the given
        /// series.
        /// </summary>
        public int GetNextSerialNumber(string Series, string ObjectType)
        {
            return _app.NextSerialNumber(ObjectType);
        }
    }
}
