using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using SAPbouiCOM;
using SBO.AddonLogic;
using SBO.Businesslogic;
using SBO.Enviroment;
using SBOLicense;

namespace SBO.UI
{
    /// <summary>
    /// Represents a Business One Form.
    /// </summary>
    public class B1Form
    {
        /// <summary>
        /// Comment for refence: This is sent to Elderix.Addon
        /// </summary>
        public static bool SendExternalEventOnLoadOfXmlForm = true;

        private const int DefaultVerticalSpacing = 1;
        private const string BeginDesignNotificationUid = "BOY_00_BDN";
        private const string UniversalLinkButtonEditUid = "BOY_00_ULE";
        private const string UniversalLinkButtonLinkUid = "BOY_00_ULL";
        private const string UniversalLinkButtonUdsUid = "BOY_00_ULU";
        private const string OffScreenFocusFieldUid = "BOY_00_OSF";

        private SAPbouiCOM.Form _innerForm;

        #region Sub controls of the form

        private Items _innerFormItems;
        private DataSource _innerFormDataSources;
        private UserDataSources _innerFormUserDataSources;
        private DBDataSources _innerFormDbDatasources;
        private DataTables _innerFormDataTables;
        private SAPbouiCOM.ChooseFromListCollection _innerFormChooseFromLists;

        #endregion

        // We must keep a reference to this variable of itself or the form item is unavailable the moment we try to use it after it has been loaded from XML.
        private readonly string _formUid;
        private string _cachedTypeEx;
        private bool? _cachedIsSystem;
        private string _cachedUniqueId;
        private bool _firstTryActivateUniversalFunction = true;
        private int _wantedHeight;
        private bool? _cachedIsWidgetForm;
        private static List<string> _formsThatAreNotWidgetForms;

        #region Constructors

        internal B1Form()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="B1Form"/>.
        /// </summary>
        /// <param name="title">The title of the new form.</param>
        /// <param name="formType">The TypeEx of the new form.</param>
        /// <param name="borderType">The border style of the new form.</param>
        /// <param name="width">The width of the new form. If you don't want to set the width, use -1</param>
        /// <param name="height">The height of the new form. If you don't want to set the height, use -1</param>
        /// <param name="objectType">The BoObjectType of the new form.</param>
        /// <param name="autoButtons">Should OK and Cancel buttons automatically be added?</param>
        public B1Form(string title, string formType, BoFormBorderStyle borderType, int width, int height, string objectType, bool autoButtons)
        {
            // Set CachedTypeEx as FormType- Increases speed and decreases COM Exception risk.
            TypeEx = formType;

            // Initialize inner form with a new form.
            CreateInnerForm(GenerateUniqueFormUid(), title, width, height, formType, borderType, objectType);

            // Setup form items.
            SetupFormItemCollections();

            // Should OK and Cancel buttons be automatically created?
            if (autoButtons)
            {
                Buttons.AddOk();
                Buttons.AddCancel();
            }

            BeginDesignNotification();
        }

        /// <summary>
        /// Creates a new instance of the <see cref="B1Form"/>.
        /// </summary>
        /// <param name="title">The title of the new form.</param>
        /// <param name="formType">The TypeEx of the new form.</param>
        /// <param name="borderType">The border style of the new form.</param>
        /// <param name="width">The width of the new form. If you don't want to set the width, use -1</param>
        /// <param name="height">The height of the new form. If you don't want to set the height, use -1</param>
        /// <param name="autoButtons">Should OK and Cancel buttons automatically be added?</param>
        public B1Form(string title, string formType, BoFormBorderStyle borderType, int width, int height, bool autoButtons) :
            this(title, formType, borderType, width, height, null, autoButtons)
        {
        }

        /// <summary>
        /// Creates a new instance of the B1Form.
        /// Use this when the form you are creating is a non-user form, for example a system form or a form defined in an XML file.
        /// It's important that you remember to set the TypeEx property of the form.
        /// </summary>
        /// <param name="uid">The UID for the new form.</param>
        /// <param name="title">The Title of the new form.</param>
        /// <param name="formType">The TypeEx of the new form.</param>
        /// <param name="borderType">The BorderType of the new form.</param>
        /// <param name="width">The width of the new form. If you don't want to set the width, use -1</param>
        /// <param name="height">The height of the new form. If you don't want to set the height, use -1</param>
        public B1Form(string uid, string title, string formType, BoFormBorderStyle borderType, int width, int height)
        {
            // Set CachedTypeEx as FormType- Increases speed and decreases COM Exception risk.
            TypeEx = formType;

            // Initialize inner form with a new form.
            CreateInnerForm(uid, title, width, height, formType, borderType, null, false);

            // Setup form items.
            SetupFormItemCollections();

            BeginDesignNotification();
        }

        /// <summary>
        /// Only for internal use.
        /// </summary>
        /// <param name="formUid">The unique uid of the form we want to create with only Item and Form objects. (Quite basic)</param>
        internal B1Form(string formUid)
        {
            // We need to keep this text variable because it can change the pointer of the innerform now and then.
            _formUid = formUid;

            // Setup form items.
            SetupFormItemCollections();
        }

        /// <summary>
        /// Internal constructor that is used when the form has been loaded from an XML file.
        /// </summary>
        /// <param name="innerForm">The inner form.</param>
        internal B1Form(SAPbouiCOM.Form innerForm)
        {
            // The passed form is the Inner Form.
            InnerForm = innerForm;

            // Setup form items.
            SetupFormItemCollections();
        }

        public static B1Form GetEmptyB1Form(Form innerForm)
        {
            return new B1Form(innerForm);
        }

        private B1Form(string xmlPath, string formUid)
            : this(xmlPath, formUid, null)
        {
            // Constructor used from B1Form GetFromXML(string formType)
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="B1Form"/> class that is used when the form has been loaded from an XML file.
        /// </summary>
        /// <param name="xmlPath">The XML path.</param>
        /// <param name="formUid">The unique ID.</param>
        /// <param name="logInstanceTableReplaces">The log instance table replacements.</param>
        private B1Form(string xmlPath, string formUid, List<LogInstanceTableReplace> logInstanceTableReplaces)
        {
            LoadFormFromXml(xmlPath, formUid, logInstanceTableReplaces);
        }

        internal void LoadFormFromXml(string xmlPath, string formUid, List<LogInstanceTableReplace> logInstanceTableReplaces)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlPath);

            // Do we need to replace tables now in the datasources?
            if (logInstanceTableReplaces != null)
            {
                // The extra datasource elements are appended to the first child of the first
                // dbdatasources element. The XML must already contain that child, or nodeToAddTo
                // is null and AppendChild throws.
                XmlNodeList list = doc.GetElementsByTagName("dbdatasources");

                if (list.Count > 0)
                {
                    XmlNode nodeToAddTo = list[0].ChildNodes.Item(0);

                    foreach (LogInstanceTableReplace replacement in logInstanceTableReplaces)
                    {
                        XmlNode newNode = doc.CreateElement("datasource");
                        XmlAttribute attr = doc.CreateAttribute("tablename");
                        attr.Value = replacement.Target;
                        newNode.Attributes.Append(attr);
                        nodeToAddTo.AppendChild(newNode);
                    }
                }
            }

            string xmlData = doc.InnerXml;

            if (logInstanceTableReplaces != null)
            {
                foreach (LogInstanceTableReplace replacement in logInstanceTableReplaces)
                {
                    // This is a plain text replace on the exact form table="name" with double
                    // quotes. An attribute written with single quotes or extra spaces is not
                    // rewritten. Each replacement runs over the output of the previous one, so the
                    // order of the list matters when sources and targets overlap.
                    xmlData = xmlData.Replace(string.Format("table=\"{0}\"", replacement.Source), string.Format("table=\"{0}\"", replacement.Target));
                }
            }

            Application app = Connection.SboApplication;
            FormCreationParams formCreattionParams = (FormCreationParams)app.CreateObject(BoCreatableObjectType.cot_FormCreationParams);
            formCreattionParams.XmlData = xmlData;
            // With no uid given, none is set, and the client assigns one to the new form.
            if (!string.IsNullOrEmpty(formUid))
            {
                formCreattionParams.UniqueID = formUid;
            }
            try
            {
                InnerForm = app.Forms.AddEx(formCreattionParams);
            }
            catch (Exception ex)
            {
                // Any failure from AddEx, including malformed XML rejected by the client, surfaces
                // as FormCreationException. XmlException only comes from doc.Load above, which is
                // what the GetFromXml callers catch.
                throw new FormCreationException(string.Format("B1Form XML Error ({0})", ex.Message));
            }

            // The wrapper collections can be built only after InnerForm is set, because they are
            // created with this form.
            SetupFormItemCollections();

            if (SendExternalEventOnLoadOfXmlForm)
            {
                // The event is sent with the uid that was passed in, which may be null or empty
                // when the client chose the uid.
                SBO.AddonLogic.Control.ElderixExternalEventSender.InformEventToElderixAddonLoad(app.AppId, formUid, Addon.CurrentUsername, Environment.UserName);
            }
            if (Addon.AddonData.ConnectedToDi)
            {
                // This height correction runs only when connected to DI and only below this client
                // version.
                if (SboVersion.Raw < 902220) // B1 2005 A
                {
                    XmlNodeList list = doc.GetElementsByTagName("form");
                    if (list.Count > 0)
                    {
                        XmlNode node = list[0];
                        if (node.Attributes != null)
                            foreach (XmlAttribute xmlAttribute in node.Attributes)
                            {
                                if (xmlAttribute.Name == "height")
                                {
                                    // The XML height is treated as the full outer height, so the
                                    // frame size is subtracted to get the client height. For
                                    // example, a Height of 400 with a ClientHeight of 370 gives
                                    // borders of 30, and an XML height of 420 then sets
                                    // ClientHeight to 390. A height value that does not parse
                                    // leaves the form unchanged, but the loop still stops at the
                                    // first height attribute.
                                    int borders = InnerForm.Height - InnerForm.ClientHeight;
                                    int height;
                                    if (int.TryParse(xmlAttribute.Value, out height))
                                        InnerForm.ClientHeight = height - borders;
                                    break;
                                }
                            }
                    }
                }
            }
        }

        #endregion

        #region Wrappers and variables

        public bool CurrentlyInDesignNotificationMode { get; private set; }

        /// <summary>
        /// Gets or sets the inner form.
        /// </summary>
        /// <value>The inner form.</value>
        public Form InnerForm
        {
            get
            {
                if (_innerForm != null)
                {
                    return _innerForm;
                }
                // Up to three lookups are made by uid, with 10 ms pauses between them. The third
                // failure propagates to the caller. A successful lookup is cached, so later calls
                // do not touch the forms collection again.
                try
                {
                    return _innerForm = Connection.SboApplication.Forms.Item(_formUid);
                }
                catch
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        return _innerForm = Connection.SboApplication.Forms.Item(_formUid);
                    }
                    catch
                    {
                        System.Threading.Thread.Sleep(10);
                        return _innerForm = Connection.SboApplication.Forms.Item(_formUid);
                    }
                }
            }
            internal set { _innerForm = value; }
        }

        internal Items InnerFormItems { get { return _innerFormItems ?? (_innerFormItems = InnerForm.Items); } }

        private DataSource InnerFormDataSources { get { return _innerFormDataSources ?? (_innerFormDataSources = InnerForm.DataSources); } }

        /// <summary>
        /// Gets the user data sources.
        /// </summary>
        /// <value>The user data sources.</value>
        internal UserDataSources InnerFormUserDataSources { get { return _innerFormUserDataSources ?? (_innerFormUserDataSources = InnerFormDataSources.UserDataSources); } }

        /// <summary>
        /// Gets the DB data sources.
        /// </summary>
        /// <value>The DB data sources.</value>
        internal DBDataSources InnerFormDbDataSources { get { return _innerFormDbDatasources ?? (_innerFormDbDatasources = InnerFormDataSources.DBDataSources); } }

        internal DataTables InnerFormDataTables { get { return _innerFormDataTables ?? (_innerFormDataTables = InnerFormDataSources.DataTables); } }

        internal SAPbouiCOM.ChooseFromListCollection InnerChooseFromLists { get { return _innerFormChooseFromLists ?? (_innerFormChooseFromLists = InnerForm.ChooseFromLists); } }

        /// <summary>
        /// Gets or sets the auto managed flag.
        /// </summary>
        /// <value>The auto managed.</value>
        public bool AutoManaged { get { return InnerForm.AutoManaged; } set { InnerForm.AutoManaged = value; } }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get { return InnerForm.Title; } set { InnerForm.Title = value; } }

        /// <summary>
        /// Sets the supported modes for an auto managed form.
        /// </summary>
        /// <value>The supported modes.</value>
        public BoAutoFormMode SupportedModes { set { InnerForm.SupportedModes = (int)value; } }

        /// <summary>
        /// Gets or sets the pane level.
        /// </summary>
        /// <value>The pane level.</value>
        public int PaneLevel { get { return InnerForm.PaneLevel; } set { InnerForm.PaneLevel = value; } }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        public int Width { get { return InnerForm.Width; } set { InnerForm.Width = value; } }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        public int Height { get { return InnerForm.Height; } set { _wantedHeight = value; InnerForm.Height = value; } }

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>The mode.</value>
        public BoFormMode Mode { get { return InnerForm.Mode; } set { InnerForm.Mode = value; } }

        /// <summary>
        /// Gets the type of the ex.
        /// </summary>
        /// <value>The type of the ex.</value>
        public string TypeEx
        {
            get
            {
                if (_cachedTypeEx != null)
                {
                    return _cachedTypeEx;
                }
                try
                {
                    // TypeEx is cached after the first successful read. The constructors preset it
                    // with the formType argument, so those forms never query the client for it.
                    return _cachedTypeEx = InnerForm.TypeEx;
                }
                catch (Exception exception)
                {
                    // A form the client reports as invalid yields an empty TypeEx without
                    // retrying, and the empty result is not cached. Any other error gets two more
                    // attempts 10 ms apart.
                    if (exception.Message == "Form - Invalid Form")
                    {
                        return string.Empty;
                    }
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        return _cachedTypeEx = InnerForm.TypeEx;
                    }
                    catch
                    {
                        System.Threading.Thread.Sleep(10);
                        return _cachedTypeEx = InnerForm.TypeEx;
                    }
                }
            }
            // Setting this changes only the cache, never the client form.
            internal set { _cachedTypeEx = value; }
        }

        /// <summary>
        /// Gets a StaticText wrapper for the forms StaticText collection.
        /// </summary>
        /// <value>The static texts.</value>
        public FormItemCollections.StaticTextCollection StaticTexts { get; private set; }

        /// <summary>
        /// Gets a EditText wrapper for the forms EditText collection.
        /// </summary>
        /// <value>The edit texts.</value>
        public FormItemCollections.EditTextCollection EditTexts { get; private set; }

        /// <summary>
        /// Gets a Item wrapper for the forms Items collection.
        /// </summary>
        /// <value>The items.</value>
        public FormItemCollections.ItemCollection Items { get; private set; }

        /// <summary>
        /// Gets a CheckBox wrapper for the forms CheckBox collection.
        /// </summary>
        /// <value>The check boxes.</value>
        public FormItemCollections.CheckBoxCollection CheckBoxes { get; private set; }

        /// <summary>
        /// Gets the combo boxes.
        /// </summary>
        /// <value>The combo boxes.</value>
        public FormItemCollections.ComboBoxCollection ComboBoxes { get; private set; }

        public FormItemCollections.ButtonComboboxCollection ButtonComboboxes { get; private set; }

        /// <summary>
        /// Gets a OptionBtn wrapper for the forms OptionBtn collection.
        /// </summary>
        /// <value>The option BTNS.</value>
        public FormItemCollections.OptionBtnCollection OptionBtns { get; private set; }

        /// <summary>
        /// Gets a PaneComboBox wrapper for the forms PaneComboBox collection.
        /// </summary>
        /// <value>The pane combo boxes.</value>
        public FormItemCollections.PaneComboBoxCollection PaneComboBoxes { get; private set; }

        /// <summary>
        /// Gets a Button wrapper for the forms Button collection.
        /// </summary>
        /// <value>The buttons.</value>
        public FormItemCollections.ButtonCollection Buttons { get; private set; }

        /// <summary>
        /// Gets a UserDatasource wrapper for the forms UserDatasource collection.
        /// </summary>
        /// <value>The user datasources.</value>
        public FormItemCollections.UserDatasourceCollection UserDatasources { get; private set; }

        /// <summary>
        /// Gets a DbDatasource wrapper for the forms DbDatasource collection.
        /// </summary>
        /// <value>The DB datasources.</value>
        public FormItemCollections.DbDatasourceCollection DBDatasources { get; private set; }

        /// <summary>
        /// Gets a ActiveX wrapper for the forms ActiveX collection.
        /// </summary>
        /// <value>The ActiveX.</value>
        public FormItemCollections.ActiveXCollection ActiveX { get; private set; }

        /// <summary>
        /// Gets a PictureBox wrapper for the forms PictureBox collection.
        /// </summary>
        /// <value>The picture boxes.</value>
        public FormItemCollections.PictureBoxCollection PictureBoxes { get; private set; }

        /// <summary>
        /// Gets a Matrix wrapper for the forms Matrix collection.
        /// </summary>
        /// <value>The matrixes.</value>
        public FormItemCollections.MatrixCollection Matrixes { get; private set; }

        /// <summary>
        /// Gets a LinkedButton wrapper for the forms LinkedButton collection.
        /// </summary>
        /// <value>The linked buttons.</value>
        public FormItemCollections.LinkedButtonCollection LinkedButtons { get; private set; }

        /// <summary>
        /// Gets a Grid wrapper for the forms Grid collection.
        /// </summary>
        /// <value>The grids.</value>
        public FormItemCollections.GridCollection Grids { get; private set; }

        /// <summary>
        /// Gets a Rectangle wrapper for the forms Rectangle collection.
        /// </summary>
        /// <value>The rectangles.</value>
        public FormItemCollections.RectangleCollection Rectangles { get; private set; }

        /// <summary>
        /// Gets a Folder wrapper for the forms Folder collection.
        /// </summary>
        /// <value>The folders.</value>
        public FormItemCollections.FolderCollection Folders { get; private set; }

        /// <summary>
        /// Gets a DataTable wrapper for the forms DataTable collection.
        /// </summary>
        /// <value>The data tables.</value>
        public FormItemCollections.DataTableCollection DataTables { get; private set; }

        /// <summary>
        /// Is the form a system form?
        /// </summary>
        /// <value><c>true</c> if this instance is system; otherwise, <c>false</c>.</value>
        public bool IsSystem
        {
            get
            {
                if (_cachedIsSystem == null)
                {
                    // IsSystem is read once per wrapper and then cached, so a new wrapper is
                    // needed to see a different form.
                    _cachedIsSystem = InnerForm.IsSystem;
                }
                return _cachedIsSystem.Value;
            }
        }

        /// <summary>
        /// Gets or sets the active item.
        /// </summary>
        /// <value>The active item.</value>
        public string ActiveItem
        {
            get { return InnerForm.ActiveItem; }
            set
            {
                try
                {
                    InnerForm.ActiveItem = value;
                }
                catch
                {
                    throw new InvalidItemException(value, InnerForm);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this form is modal.
        /// </summary>
        /// <value><c>true</c> if modal; otherwise, <c>false</c>.</value>
        public bool Modal { get { return InnerForm.Modal; } }

        /// <summary>
        /// Gets the unique id.
        /// </summary>
        /// <value>The unique id.</value>
        public string UniqueID
        {
            // UniqueID is cached on first read in the same way.
            get { return _cachedUniqueId ?? (_cachedUniqueId = InnerForm.UniqueID); }
        }

        /// <summary>
        /// Gets or sets the top.
        /// </summary>
        /// <value>The top.</value>
        public int Top { get { return InnerForm.Top; } set { InnerForm.Top = value; } }

        /// <summary>
        /// Gets the state of the form.
        /// </summary>
        /// <value>The state.</value>
        public BoFormStateEnum State { get { return InnerForm.State; } set { InnerForm.State = value; } }

        /// <summary>
        /// Gets the type of the form count.
        /// </summary>
        /// <value>The type count.</value>
        public int TypeCount { get { return InnerForm.TypeCount; } }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="B1Form"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible { get { return InnerForm.Visible; } set { InnerForm.Visible = value; } }

        /// <summary>
        /// Gets the menus.
        /// </summary>
        /// <value>The menus.</value>
        public Menus Menu { get { return InnerForm.Menu; } }

        /// <summary>
        /// Gets a value indicating whether this <see cref="B1Form"/> is selected.
        /// </summary>
        /// <value><c>true</c> if selected; otherwise, <c>false</c>.</value>
        public bool Selected { get { return InnerForm.Selected; } }

        /// <summary>
        /// Gets or sets the left.
        /// </summary>
        /// <value>The left.</value>
        public int Left { get { return InnerForm.Left; } set { InnerForm.Left = value; } }

        /// <summary>
        /// Gets or sets the width of the client.
        /// </summary>
        /// <value>The width of the client.</value>
        public int ClientWidth { get { return InnerForm.ClientWidth; } set { InnerForm.ClientWidth = value; } }

        /// <summary>
        /// Gets or sets the button that is set as default.
        /// </summary>
        /// <value>The default button.</value>
        public string DefButton { get { return InnerForm.DefButton; } set { InnerForm.DefButton = value; } }

        /// <summary>
        /// Gets or sets the height of the client.
        /// </summary>
        /// <value>The height of the client.</value>
        public int ClientHeight { get { return InnerForm.ClientHeight; } set { InnerForm.ClientHeight = value; } }

        /// <summary>
        /// Gets the border style.
        /// </summary>
        /// <value>The border style.</value>
        public BoFormBorderStyle BorderStyle { get { return InnerForm.BorderStyle; } }

        /// <summary>
        /// Gets the choose from lists.
        /// </summary>
        /// <value>The choose from lists.</value>
        public FormItemCollections.ChooseFromListCollection ChooseFromLists { get; private set; }

        /// <summary>
        /// Gets the business object.
        /// </summary>
        /// <value>The business object.</value>
        public BusinessObject BusinessObject { get { return InnerForm.BusinessObject; } }

        /// <summary>
        /// Gets the data browser.
        /// </summary>
        /// <value>The data browser.</value>
        public DataBrowser DataBrowser { get { return InnerForm.DataBrowser; } }

        /// <summary>
        /// Gets or sets the item that the data browser browses by.
        /// </summary>
        /// <value>The browse-by item.</value>
        public string BrowseBy { get { return InnerForm.DataBrowser.BrowseBy; } set { InnerForm.DataBrowser.BrowseBy = value; } }

        /// <summary>
        /// Reference to the active form in the SBO Application.
        /// </summary>
        public static B1Form ActiveForm
        {
            get
            {
                try
                {
                    B1Form activeForm = new B1Form(Connection.SboApplication.Forms.ActiveForm);

                    // System dialog is active? (Ex. A SBO System Message of some sort like Foldertree)
                    if (activeForm.TypeEx == "-9875" || activeForm.TypeEx == "-9876")
                    {
                        try { activeForm.Visible = false; }
                        catch { return ActiveForm; }
                        activeForm = new B1Form(Connection.SboApplication.Forms.ActiveForm);
                    }

                    return activeForm;
                }
                catch (COMException)
                {
                    // Casting fails if a system form is active! This occurs, when the Matrix Search Window is open!
                    // It can also occur when a form has been opened and then closed!
                    // Trying to get the first form of type FormType:SelectionCriteriaDialog (169)
                    return GetFirstFormOfType("169");
                }
            }
        }

        /// <summary>
        /// Gets the B1 menu.
        /// </summary>
        /// <value>The B1 menu.</value>
        public B1FormMenu B1Menu
        {
            get { return new B1FormMenu(Menu); }
        }

        /// <summary>
        /// Gets the UDF form Uid (Sidebar, etc)
        /// </summary>
        /// <value>The UDF form Uid.</value>
        public string UdfFormUid
        {
            get { return InnerForm.UDFFormUID; }
        }

        #endregion

        #region Methods

        internal void SetupFormItemCollections()
        {
            StaticTexts = new FormItemCollections.StaticTextCollection(this);
            EditTexts = new FormItemCollections.EditTextCollection(this);
            CheckBoxes = new FormItemCollections.CheckBoxCollection(this);
            ComboBoxes = new FormItemCollections.ComboBoxCollection(this);
            ButtonComboboxes = new FormItemCollections.ButtonComboboxCollection(this);
            OptionBtns = new FormItemCollections.OptionBtnCollection(this);
            PaneComboBoxes = new FormItemCollections.PaneComboBoxCollection(this);
            Buttons = new FormItemCollections.ButtonCollection(this);
            ActiveX = new FormItemCollections.ActiveXCollection(this);
            PictureBoxes = new FormItemCollections.PictureBoxCollection(this);
            Matrixes = new FormItemCollections.MatrixCollection(this);
            LinkedButtons = new FormItemCollections.LinkedButtonCollection(this);
            Grids = new FormItemCollections.GridCollection(this);
            Rectangles = new FormItemCollections.RectangleCollection(this);
            Folders = new FormItemCollections.FolderCollection(this);
            DBDatasources = new FormItemCollections.DbDatasourceCollection(this);
            UserDatasources = new FormItemCollections.UserDatasourceCollection(this);
            DataTables = new FormItemCollections.DataTableCollection(this);
            ChooseFromLists = new FormItemCollections.ChooseFromListCollection(this);
            Items = new FormItemCollections.ItemCollection(this);
        }

        internal void CreateInnerForm(string formUid, string title, int width, int height, string formType, BoFormBorderStyle borderType, string objectType, bool visible = true)
        {
            // Save the height.
            _wantedHeight = height;

            Application app = Connection.SboApplication;
            FormCreationParams formCreationParams = (FormCreationParams)(app.CreateObject(BoCreatableObjectType.cot_FormCreationParams));
            formCreationParams.UniqueID = formUid;
            formCreationParams.BorderStyle = borderType;
            formCreationParams.FormType = formType;
            if (!string.IsNullOrEmpty(objectType))
            {
                formCreationParams.ObjectType = objectType;
            }

            Form newForm;
            try
            {
                newForm = app.Forms.AddEx(formCreationParams);
            }
            catch (Exception ex)
            {
                // Client errors, such as a uid that is already in use, surface as
                // FormCreationException with the client's message.
                throw new FormCreationException("CreateInnerForm Error (" + ex.Message + ")");
            }

            newForm.Title = title;

            // -1 keeps the client's default size for that dimension. Height is set before Width.
            if (height != -1)
            {
                newForm.Height = height;
            }
            if (width != -1)
            {
                newForm.Width = width;
            }

            // A form with an object type is auto managed by the client. Any other form is limited
            // to the OK mode.
            if (!String.IsNullOrEmpty(objectType))
            {
                newForm.AutoManaged = true;
            }
            else
            {
                newForm.SupportedModes = (int)BoAutoFormMode.afm_Ok;
            }

            // Visibility is set last, after the title and size, and the wrapper takes the form
            // only after all settings have been applied.
            newForm.Visible = visible;
            InnerForm = newForm;
        }

        /// <summary>
        /// Gets the next serial number.
        /// </summary>
        /// <param name="series">The series.</param>
        /// <param name="objectType">Type of the object.</param>
        public int GetNextSerialNumber(string series, string objectType)
        {
            return InnerForm.BusinessObject.GetNextSerialNumber(series, objectType);
        }

        /// <summary>
        /// Selects the form in the B1 client.
        /// </summary>
        public void Select()
        {
            InnerForm.Select();
        }

        /// <summary>
        /// Saves the forms layout to a predefined XML path.
        /// </summary>
        public void SaveToXML()
        {
            // The cache file name is the user cache folder, then TypeEx and the language
            // identifier joined by an underscore, then .xml. GetFromXml(formType) builds the same
            // path, so the two must stay in step.
            SaveToXML(string.Format("{0}\\{1}_{2}.xml", Addon.AddonData.GetUserCachedDataFolder(), TypeEx, Addon.LanguageIdentifier));
        }

        /// <summary>
        /// Saves the form to XML.
        /// </summary>
        /// <param name="xmlPath">The XML path.</param>
        public void SaveToXML(string xmlPath)
        {
            // The design notification must end first, so the form is unfrozen and the loading
            // label is hidden before the layout is read back.
            EndDesignNotification();

            // The layout is saved only if the form is no more than 10 units shorter than the
            // height last requested through the constructor or the Height setter. For example,
            // with a wanted height of 400, a current height of 385 logs a warning and skips the
            // save, while 390 saves. If no height was ever requested, the wanted height stays 0
            // and the save always happens.
            if (Height + 10 >= _wantedHeight)
            {
                XmlDocument doc = new XmlDocument();
                string xml = InnerForm.GetAsXML();
                // Dynamic items are stripped before the XML is stored, so a later load from the
                // cached file does not create them twice.
                RemoveDynamicXml(ref xml);
                doc.LoadXml(xml);
                doc.Save(xmlPath);
            }
            else
            {
                SBO.Logging.Log.WriteDefaultLogEntry("XML Was not saved: Current height was: " + Height + " but wanted height was: " + _wantedHeight);
                Notification.StatusbarWarning(SBO.AddonLogic.LRF.SboTranslation.XmlWasNotSaved);
            }
        }

        private static void RemoveDynamicXml(ref string xml)
        {
            List<string> itemUids = new List<string>();

            // The uids removed are BOY_99_1 to BOY_99_10, each with and without a trailing E, plus
            // any uid that starts with BOYX_ in any letter case.
            for (int i = 1; i <= 10; i++)
            {
                itemUids.Add(string.Format("BOY_99_{0}", i));
                itemUids.Add(string.Format("BOY_99_{0}E", i));
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNodeList nodes = doc.GetElementsByTagName("item");

            // We reverse the loop so we dont break the iterator when removing child nodes.
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                XmlElement element = (XmlElement)nodes[i];

                for (int j = 0; j < element.Attributes.Count; j++)
                {
                    XmlAttribute attribute = element.Attributes[j];

                    if (attribute.Name == "uid")
                    {
                        if (itemUids.Contains(attribute.Value) || attribute.Value.ToUpperInvariant().StartsWith("BOYX_"))
                        {
                            // A removed item has no parent any more. This check keeps the loop
                            // from failing when the same element would match again.
                            if (element.ParentNode != null)
                            {
                                element.ParentNode.RemoveChild(element);
                            }
                        }
                    }
                }
            }

            xml = doc.InnerXml;
        }

        /// <summary>
        /// Closes the form.
        /// </summary>
        public void Close()
        {
            InnerForm.Close();
        }

        /// <summary>
        /// Switches from <c>BoFormMode.OK</c> to <c>BoFormMode.UPDATE</c> if neccessary.
        /// </summary>
        public void SwitchToUpdate()
        {
            if (InnerForm.Mode == BoFormMode.fm_OK_MODE)
            {
                // Only OK mode changes. A form in add or find mode stays as it is.
                InnerForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        /// <summary>
        /// Switches to <see cref="BoFormMode.OK"/> mode.
        /// </summary>
        public void SwitchToOK()
        {
            InnerForm.Mode = BoFormMode.fm_OK_MODE;
        }

        /// <summary>
        /// Switches to <see cref="BoFormMode.History"/> mode.
        /// </summary>
        public void SwitchToHistory()
        {
            InnerForm.Mode = (BoFormMode)7;
        }

        /// <summary>
        /// Switches to <see cref="BoFormMode.ADD"/> mode.
        /// </summary>
        public void SwitchToAdd()
        {
            InnerForm.Mode = BoFormMode.fm_ADD_MODE;
        }

        /// <summary>
        /// Switches to <see cref="BoFormMode.FIND"/> mode.
        /// </summary>
        public void SwitchToFind()
        {
            InnerForm.Mode = BoFormMode.fm_FIND_MODE;
        }

        /// <summary>
        /// Updates the form.
        /// </summary>
        public void Update()
        {
            InnerForm.Update();
        }

        /// <summary>
        /// Sets the forms position in the center of the SBO screen.
        /// </summary>
        public void Centrer()
        {
            Desktop desktop = Connection.SboApplication.Desktop;
            // This centres horizontally, and the vertical position is raised by 70. For example, a
            // desktop of 1200 by 800 with a form of 400 by 300 gives a left of 400 and a top of
            // 250 minus 70, which is 180.
            int left = (desktop.Width / 2) - (InnerForm.Width / 2);
            InnerForm.Left = left;
            int top = (desktop.Height / 2) - (InnerForm.Height / 2);
            InnerForm.Top = top - 70;
        }

        /// <summary>
        /// Freezes the form.
        /// </summary>
        /// <param name="freeze">if set to <c>true</c> form freeze.</param>
        public void Freeze(bool freeze)
        {
            InnerForm.Freeze(freeze);
        }

        /// <summary>
        /// Use this in a using block. Dispose unfreezes the form and ignores the error raised when
        /// the form is already gone.
        /// </summary>
        public IDisposable Freeze()
        {
            InnerForm.Freeze(true);
            return new FormUnfreezer(this);
        }

        /// <summary>
        /// Unfreezes the form.
        /// </summary>
        public void UnFreeze()
        {
            InnerForm.Freeze(false);
        }

        /// <summary>
        /// Gets an item wrapper object for a specific item.
        /// </summary>
        /// <param name="itemUid">The UID of the item.</param>
        /// <returns></returns>
        public FormItems.B1Item GetItem(string itemUid)
        {
            try
            {
                // Each call wraps the item with a new B1Form built from the same inner form, not
                // with this instance, so caches on this wrapper are not shared with the item.
                return new FormItems.B1Item(InnerFormItems.Item(itemUid), new B1Form(InnerForm));
            }
            catch
            {
                // Any failure of the lookup is reported as item not found, with the form's type
                // and title included.
                throw new ItemNotFoundByUidException(TypeEx, Title, itemUid);
            }
        }

        /// <summary>
        /// Gets an item wrapper object for a specific item.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public FormItems.B1Item GetItem(int index)
        {
            try
            {
                return new FormItems.B1Item(InnerFormItems.Item(index), new B1Form(InnerForm));
            }
            catch
            {
                throw new ItemNotFoundByIndexException(TypeEx, Title, index);
            }
        }

        /// <summary>
        /// Configures settings for this form.
        /// </summary>
        /// <param name="enabled">Is the current form enabled?</param>
        public void FormSettings(bool enabled)
        {
            FormSettings settings = InnerForm.Settings;
            settings.Enabled = enabled;
            // This overload always turns row format off.
            settings.EnableRowFormat = false;
        }

        /// <summary>
        /// Configures settings for this form.
        /// </summary>
        /// <param name="enabled">Is the current form enabled?</param>
        /// <param name="enableRowFormat">Is the current form row format enabled?</param>
        public void FormSettings(bool enabled, bool enableRowFormat)
        {
            FormSettings settings = InnerForm.Settings;
            settings.Enabled = enabled;
            settings.EnableRowFormat = enableRowFormat;
        }

        /// <summary>
        /// Configures settings for this form.
        /// </summary>
        /// <param name="enabled">Is the current form enabled?</param>
        /// <param name="matrixUid">The UID of the current form matrix.</param>
        public void FormSettings(bool enabled, string matrixUid)
        {
            FormSettings settings = InnerForm.Settings;
            settings.Enabled = enabled;
            settings.EnableRowFormat = false;
            // The matrix uid is set after Enabled and EnableRowFormat.
            settings.MatrixUID = matrixUid;
        }

        /// <summary>
        /// Configures settings for this form.
        /// </summary>
        /// <param name="enabled">Is the current form enabled?</param>
        /// <param name="matrixUid">The UID of the current form matrix.</param>
        /// <param name="enableRowFormat">Is the current form row format enabled?</param>
        public void FormSettings(bool enabled, string matrixUid, bool enableRowFormat)
        {
            FormSettings settings = InnerForm.Settings;
            settings.Enabled = enabled;
            settings.EnableRowFormat = enableRowFormat;
            settings.MatrixUID = matrixUid;
        }

        /// <summary>
        /// Resets the menu status to the default.
        /// </summary>
        public void ResetMenuStatus()
        {
            InnerForm.ResetMenuStatus();
        }

        /// <summary>
        /// Resizes the specified new width.
        /// </summary>
        /// <param name="newWidth">The new width.</param>
        /// <param name="newHeight">The new height.</param>
        public void Resize(int newWidth, int newHeight)
        {
            InnerForm.Resize(newWidth, newHeight);
        }

        /// <summary>
        /// Enables a menu.
        /// </summary>
        /// <param name="menuUid">The menu UID.</param>
        /// <param name="enabled">Is the menu enabled?</param>
        public void EnableMenu(string menuUid, bool enabled)
        {
            InnerForm.EnableMenu(menuUid, enabled);
        }

        /// <summary>
        /// Gets the XML for this <see cref="B1Form"/>.
        /// </summary>
        /// <returns></returns>
        public string GetAsXml()
        {
            return InnerForm.GetAsXML();
        }

        /// <summary>
        /// Places the items on the form in a grid-like way
        /// </summary>
        /// <param name="numberOfColumns">The number of columns.</param>
        public void PlaceItems(int numberOfColumns)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                FormItems.B1Item item = Items[i];
                // This overload walks every item on the form in collection order, so the grid
                // follows the order in which the items were added, not the order they appear on
                // screen.
                if (i == 0)
                {
                    // Only an item still at the 0,0 origin is moved to 5,5. An item the caller has
                    // already positioned keeps its place and anchors the whole grid.
                    if (item.Top == 0 && item.Left == 0)
                    {
                        item.Move(5, 5);
                    }
                }
                else if (i % numberOfColumns == 0)
                {
                    item.PlaceBelow(Items[i - numberOfColumns]);
                }
                else
                {
                    item.PlaceRightTo(Items[i - 1]);
                }
            }
        }

        /// <summary>
        /// Places the items.
        /// </summary>
        /// <param name="numberOfColumns">The number of columns.</param>
        /// <param name="addLinks">if set to <c>true</c> links are added.</param>
        /// <param name="items">The specified items.</param>
        public void PlaceItems(int numberOfColumns, bool addLinks, params FormItems.B1Item[] items)
        {
            for (int i = 0; i < items.Length; i++)
            {
                FormItems.B1Item item = items[i];
                // An empty params array does nothing. A single item is only moved if it sits at
                // 0,0, and it gets no link because it is also the last item.
                if (i != 0)
                {
                    // The first item of each row goes below the item numberOfColumns positions
                    // back, which is the first item of the previous row. numberOfColumns must
                    // therefore be at least 1, otherwise the modulo throws DivideByZeroException
                    // from the second item onward.
                    if (i % numberOfColumns == 0)
                    {
                        item.PlaceBelow(items[i - numberOfColumns]);
                    }
                    else
                    {
                        item.PlaceRightTo(items[i - 1]);
                        // i % numberOfColumns % 2 == 1 holds for columns 1, 3, 5 and so on within
                        // a row. For example, with 3 columns, i = 4 gives 4 % 3 = 1, which is odd,
                        // so item 3 is linked to item 4. i = 5 gives 2, which is even, so no link
                        // is made.
                        if (addLinks && i % numberOfColumns % 2 == 1)
                        {
                            items[i - 1].LinkTo(item);
                        }
                    }
                }
                else
                {
                    if (item.Top == 0 && item.Left == 0)
                    {
                        item.Move(5, 5);
                    }
                    // Only the first item links forward to its neighbour. Later links are made in
                    // the else branch, from the item on the left to the item just placed, and only
                    // at odd column positions. With 4 columns this pairs 0 with 1 and 2 with 3, as
                    // label and field. With 2 columns the pair 0 and 1 is linked twice: once here
                    // and once again when i is 1.
                    if (addLinks && i != items.Length - 1)
                    {
                        item.LinkTo(items[i + 1]);
                    }
                }

                //Example PlaceItems(2,true,item1,item2,item3,item4,item5,item6);
                //Would give a grid like:

                // i1 i2
                // i3 i4
                // i5 i6

                //Where item2.FromPane = item1.FromPane, item4.FromPane = item3.FromPane, etc.
            }
        }

        /// <summary>
        /// Places the items.
        /// </summary>
        /// <param name="numberOfColumns">The number of columns.</param>
        /// <param name="addLinks">if set to <c>true</c> links are added.</param>
        /// <param name="itemsUids">The UIDs of the items.</param>
        public void PlaceItems(int numberOfColumns, bool addLinks, params string[] itemsUids)
        {
            for (int i = 0; i < itemsUids.Length; i++)
            {
                string itemUid = itemsUids[i];
                FormItems.B1Item item = Items[itemUid];
                if (i != 0)
                {
                    if (i % numberOfColumns == 0)
                    {
                        item.PlaceBelow(itemsUids[i - numberOfColumns]);
                    }
                    else
                    {
                        item.PlaceRightTo(itemsUids[i - 1]);
                        if (addLinks && i % numberOfColumns % 2 == 1)
                        {
                            Items[itemsUids[i - 1]].LinkTo(itemUid);
                        }
                    }
                }
                else
                {
                    if (item.Top == 0 && item.Left == 0)
                    {
                        item.Move(5, 5);
                    }
                    if (addLinks && i != itemsUids.Length - 1)
                    {
                        item.LinkTo(itemsUids[i + 1]);
                    }
                }

                //Example PlaceItems(2,true,item1,item2,item3,item4,item5,item6);
                //Would give a grid like:

                // i1 i2
                // i3 i4
                // i5 i6

                //Where item2.FromPane = item1.FromPane, item4.FromPane = item3.FromPane, etc.
            }
        }

        /// <summary>
        /// Places the items.
        /// </summary>
        /// <param name="numberOfColumns">The number of columns.</param>
        /// <param name="addLinks">if set to <c>true</c> links are added.</param>
        /// <param name="horizontalSpacing">The horizontal spacing.</param>
        /// <param name="verticalSpacing">The vertical spacing.</param>
        /// <param name="itemsUids">The UIDs of the items.</param>
        public void PlaceItems(int numberOfColumns, bool addLinks, int horizontalSpacing, int verticalSpacing, params string[] itemsUids)
        {
            for (int i = 0; i < itemsUids.Length; i++)
            {
                string itemUid = itemsUids[i];
                FormItems.B1Item item = Items[itemUid];
                if (i != 0)
                {
                    if (i % numberOfColumns == 0)
                    {
                        item.PlaceBelow(itemsUids[i - numberOfColumns], verticalSpacing);
                    }
                    else
                    {
                        item.PlaceRightTo(itemsUids[i - 1], horizontalSpacing);
                        if (addLinks && i % numberOfColumns % 2 == 1)
                        {
                            Items[itemsUids[i - 1]].LinkTo(itemUid);
                        }
                    }
                }
                else
                {
                    if (item.Top == 0 && item.Left == 0)
                    {
                        item.Move(5, 5);
                    }
                    if (addLinks && i != itemsUids.Length - 1)
                    {
                        item.LinkTo(itemsUids[i + 1]);
                    }
                }

                //Example PlaceItems(2,true,item1,item2,item3,item4,item5,item6);
                //Would give a grid like:

                // i1 i2
                // i3 i4
                // i5 i6

                //Where item2.FromPane = item1.FromPane, item4.FromPane = item3.FromPane, etc.
            }
        }

        /// <summary>
        /// Places the items.
        /// </summary>
        /// <param name="numberOfColumns">The number of columns.</param>
        /// <param name="addLinks">if set to <c>true</c> links are added.</param>
        /// <param name="horizontalSpacing">The horizontal spacing.</param>
        /// <param name="verticalSpacing">The vertical spacing.</param>
        /// <param name="items">The specified items.</param>
        public void PlaceItems(int numberOfColumns, bool addLinks, int horizontalSpacing, int verticalSpacing, params FormItems.B1Item[] items)
        {
            for (int i = 0; i < items.Length; i++)
            {
                FormItems.B1Item item = items[i];
                if (i != 0)
                {
                    if (i % numberOfColumns == 0)
                    {
                        item.PlaceBelow(items[i - numberOfColumns], verticalSpacing);
                    }
                    else
                    {
                        item.PlaceRightTo(items[i - 1], horizontalSpacing);
                        if (addLinks && i % numberOfColumns % 2 == 1)
                        {
                            items[i - 1].LinkTo(item);
                        }
                    }
                }
                else
                {
                    if (item.Top == 0 && item.Left == 0)
                    {
                        item.Move(5, 5);
                    }
                    if (addLinks && i != items.Length - 1)
                    {
                        item.LinkTo(items[i + 1]);
                    }
                }

                //Example PlaceItems(2,true,item1,item2,item3,item4,item5,item6);
                //Would give a grid like:

                // i1 i2
                // i3 i4
                // i5 i6

                //Where item2.FromPane = item1.FromPane, item4.FromPane = item3.FromPane, etc.
            }
        }

        /// <summary>
        /// Places the items taking item height into account.
        /// </summary>
        /// <param name="numberOfColumns">The number of columns.</param>
        /// <param name="addLinks">if set to <c>true</c> links are added.</param>
        /// <param name="items">The specified items.</param>
        public void PlaceItemsTakingItemHeightIntoAccount(int numberOfColumns, bool addLinks, params FormItems.B1Item[] items)
        {
            // maxHeight is the lowest bottom edge of every item placed so far, across all columns.
            // Each new row starts under the tallest item of all previous rows, not just under the
            // item above it.
            int maxHeight = 0;
            for (int i = 0; i < items.Length; i++)
            {
                FormItems.B1Item item = items[i];
                if (i != 0)
                {
                    if (i % numberOfColumns == 0)
                    {
                        // Only the left edge is copied from the item that starts the previous row.
                        // The top comes from maxHeight, not from that item, so a tall item
                        // elsewhere in the row still pushes the next row down.
                        item.Left = items[i - numberOfColumns].Left;
                        item.Top = maxHeight + DefaultVerticalSpacing;
                    }
                    else
                    {
                        item.PlaceRightTo(items[i - 1]);
                        if (addLinks && i % numberOfColumns % 2 == 1)
                        {
                            items[i - 1].LinkTo(item);
                        }
                    }
                }
                else
                {
                    if (item.Top == 0 && item.Left == 0)
                    {
                        item.Move(5, 5);
                    }
                    if (addLinks && i != items.Length - 1)
                    {
                        item.LinkTo(items[i + 1]);
                    }
                }

                // For example, if row one has items at top 5 with heights 14 and 30, maxHeight
                // becomes 35, so row two starts at top 36 (35 plus 1).
                maxHeight = Math.Max(maxHeight, item.Top + item.Height);

                //Example PlaceItems(2,true,item1,item2,item3,item4,item5,item6);
                //Would give a grid like:

                // i1 i2
                // i3 i4
                // i5 i6

                // Same as a normal item2.FromPane = item1.FromPane, item4.FromPane = item3.FromPane,
                // but doesn't mind if item5 is higher than item1 and such

            }
        }

        /// <summary>
        /// Places the items taking item height into account.
        /// </summary>
        /// <param name="numberOfColumns">The number of columns.</param>
        /// <param name="addLinks">if set to <c>true</c> [add links].</param>
        /// <param name="itemsUids">The UIDs of the items.</param>
        public void PlaceItemsTakingItemHeightIntoAccount(int numberOfColumns, bool addLinks, params string[] itemsUids)
        {
            int maxHeight = 0;
            for (int i = 0; i < itemsUids.Length; i++)
            {
                string itemUid = itemsUids[i];
                FormItems.B1Item item = Items[itemUid];
                if (i != 0)
                {
                    if (i % numberOfColumns == 0)
                    {
                        item.Left = Items[itemsUids[i - numberOfColumns]].Left;
                        item.Top = maxHeight + DefaultVerticalSpacing;
                    }
                    else
                    {
                        item.PlaceRightTo(itemsUids[i - 1]);
                        if (addLinks && i % numberOfColumns % 2 == 1)
                        {
                            Items[itemsUids[i - 1]].LinkTo(itemUid);
                        }
                    }
                }
                else
                {
                    if (item.Top == 0 && item.Left == 0)
                    {
                        item.Move(5, 5);
                    }
                    if (addLinks && i != itemsUids.Length - 1)
                    {
                        item.LinkTo(itemsUids[i + 1]);
                    }
                }

                maxHeight = Math.Max(maxHeight, item.Top + item.Height);

                //Example PlaceItems(2,true,item1,item2,item3,item4,item5,item6);
                //Would give a grid like:

                // i1 i2
                // i3 i4
                // i5 i6

                // Same as a normal item2.FromPane = item1.FromPane, item4.FromPane = item3.FromPane,
                // but doesn't mind if item5 is higher than item1 and such

            }
        }

        /// <summary>
        /// Places the items taking item height into account.
        /// </summary>
        /// <param name="numberOfColumns">The number of columns.</param>
        /// <param name="addLinks">if set to <c>true</c> [add links].</param>
        /// <param name="horizontalSpacing">The horizontal spacing.</param>
        /// <param name="verticalSpacing">The vertical spacing.</param>
        /// <param name="itemsUids">The UIDs of the items.</param>
        public void PlaceItemsTakingItemHeightIntoAccount(int numberOfColumns, bool addLinks, int horizontalSpacing, int verticalSpacing, params string[] itemsUids)
        {
            int maxHeight = 0;
            for (int i = 0; i < itemsUids.Length; i++)
            {
                string itemUid = itemsUids[i];
                FormItems.B1Item item = Items[itemUid];
                if (i != 0)
                {
                    if (i % numberOfColumns == 0)
                    {
                        item.Left = Items[itemsUids[i - numberOfColumns]].Left;
                        // The vertical spacing is added to the lowest bottom edge here, in place
                        // of the fixed 1 used by the overload without spacing.
                        item.Top = maxHeight + verticalSpacing;
                    }
                    else
                    {
                        item.PlaceRightTo(itemsUids[i - 1], horizontalSpacing);
                        if (addLinks && i % numberOfColumns % 2 == 1)
                        {
                            Items[itemsUids[i - 1]].LinkTo(itemUid);
                        }
                    }
                }
                else
                {
                    if (item.Top == 0 && item.Left == 0)
                    {
                        item.Move(5, 5);
                    }
                    if (addLinks && i != itemsUids.Length - 1)
                    {
                        item.LinkTo(itemsUids[i + 1]);
                    }
                }

                maxHeight = Math.Max(maxHeight, item.Top + item.Height);

                //Example PlaceItems(2,true,item1,item2,item3,item4,item5,item6);
                //Would give a grid like:

                // i1 i2
                // i3 i4
                // i5 i6

                // Same as a normal item2.FromPane = item1.FromPane, item4.FromPane = item3.FromPane,
                // but doesn't mind if item5 is higher than item1 and such

            }
        }

        /// <summary>
        /// Places the items taking item height into account.
        /// </summary>
        /// <param name="numberOfColumns">The number of columns.</param>
        /// <param name="addLinks">if set to <c>true</c> [add links].</param>
        /// <param name="horizontalSpacing">The horizontal spacing.</param>
        /// <param name="verticalSpacing">The vertical spacing.</param>
        /// <param name="items">The specified items.</param>
        public void PlaceItemsTakingItemHeightIntoAccount(int numberOfColumns, bool addLinks, int horizontalSpacing, int verticalSpacing, params FormItems.B1Item[] items)
        {
            int maxHeight = 0;
            for (int i = 0; i < items.Length; i++)
            {
                FormItems.B1Item item = items[i];
                if (i != 0)
                {
                    if (i % numberOfColumns == 0)
                    {
                        item.Left = items[i - numberOfColumns].Left;
                        item.Top = maxHeight + verticalSpacing;
                    }
                    else
                    {
                        item.PlaceRightTo(items[i - 1], horizontalSpacing);
                        if (addLinks && i % numberOfColumns % 2 == 1)
                        {
                            items[i - 1].LinkTo(item);
                        }
                    }
                }
                else
                {
                    if (item.Top == 0 && item.Left == 0)
                    {
                        item.Move(5, 5);
                    }
                    if (addLinks && i != items.Length - 1)
                    {
                        item.LinkTo(items[i + 1]);
                    }
                }

                maxHeight = Math.Max(maxHeight, item.Top + item.Height);

                //Example PlaceItems(2,true,item1,item2,item3,item4,item5,item6);
                //Would give a grid like:

                // i1 i2
                // i3 i4
                // i5 i6

                // Same as a normal item2.FromPane = item1.FromPane, item4.FromPane = item3.FromPane,
                // but doesn't mind if item5 is higher than item1 and such

            }
        }

        /// <summary>
        /// Sets the next number in the document numbering series.
        /// </summary>
        /// <exception cref="SBO.UI.SetNextAutoNumberNotInAddModeException">
        /// Thrown if the form is not in add mode and SetNextAutoNumber() is called.
        /// </exception>
        public void SetNextAutoNumber()
        {
            if (IsSystem)
            {
                throw new SetNextAutoNumberSystemFormException();
            }

            // The checks run in this order: a system form is rejected, then a form with no
            // browse-by item, then any mode other than add.
            if (DataBrowser.BrowseBy == string.Empty)
            {
                throw new SetNextAutoNumberNoBrowseByException();
            }

            if (Mode != BoFormMode.fm_ADD_MODE)
            {
                throw new SetNextAutoNumberNotInAddModeException();
            }

            FormItems.B1EditText editText = EditTexts[DataBrowser.BrowseBy];
            // DocNum is written into the table that the browse-by edit text is bound to. That edit
            // text must therefore be bound to a DB data source, not a user data source.
            DBDatasources[editText.InnerEditText.DataBind.TableName].SetValue(
                "DocNum",
                GetNextSerialNumber("DocNum", BusinessObject.Type).ToString(CultureInfo.InvariantCulture));
            // Calling Update on the edit text makes the new value from the data source appear on
            // screen.
            editText.Update();
        }

        /// <summary>
        /// Sets the next number in the document numbering series, and focuses the item with the specified uid
        /// </summary>
        /// <param name="itemUidToFocus">The item uid to focus</param>
        /// <exception cref="SBO.UI.SetNextAutoNumberNotInAddModeException">
        /// Thrown if the form is not in add mode and SetNextAutoNumber() is called.
        /// </exception>
        public void SetNextAutoNumber(string itemUidToFocus)
        {
            SetNextAutoNumber();
            this.Items[itemUidToFocus].Focus();
        }

        /// <summary>
        /// For the specified items, set the enabled status when auto form mode is <paramref name="mode"/>
        /// </summary>
        /// <param name="mode">The mode</param>
        /// <param name="isEditable">Editable? True or false</param>
        /// <param name="items">The items</param>
        public void MassSetEnabledStatus(BoAutoFormMode mode, bool isEditable, params FormItems.B1Item[] items)
        {
            foreach (FormItems.B1Item item in items)
            {
                // Items are handled in array order, and a failure stops the loop with the earlier
                // items already changed.
                item.SetEnabledStatus(mode, isEditable);
            }
        }

        /// <summary>
        /// For the specified items, set the enabled status when auto form mode is <paramref name="mode"/>
        /// </summary>
        /// <param name="mode">The mode</param>
        /// <param name="isEditable">Editable? True or false</param>
        /// <param name="itemUids">The item uids</param>
        public void MassSetEnabledStatus(BoAutoFormMode mode, bool isEditable, params string[] itemUids)
        {
            foreach (string itemUid in itemUids)
            {
                this.Items[itemUid].SetEnabledStatus(mode, isEditable);
            }
        }

        /// <summary>
        /// For the specified items, set the visibility status when auto form mode is <paramref name="mode"/>
        /// </summary>
        /// <param name="mode">The mode</param>
        /// <param name="isVisible">Visible? True or false</param>
        /// <param name="items">The items</param>
        public void MassSetVisibility(BoAutoFormMode mode, bool isVisible, params FormItems.B1Item[] items)
        {
            foreach (FormItems.B1Item formItem in items)
            {
                formItem.SetVisibility(mode, isVisible);
            }
        }

        /// <summary>
        /// For the specified items, set the visibility status when auto form mode is <paramref name="mode"/>
        /// </summary>
        /// <param name="mode">The mode</param>
        /// <param name="isVisible">Visible? True or false</param>
        /// <param name="itemUids">The item uids</param>
        public void MassSetVisibility(BoAutoFormMode mode, bool isVisible, params string[] itemUids)
        {
            foreach (string itemUid in itemUids)
            {
                this.Items[itemUid].SetVisibility(mode, isVisible);
            }
        }

        /// <summary>
        /// Set tab order for Edit Texts and Combo Boxes starting with the initialTabOrderValue
        /// </summary>
        /// <param name="initialTabOrderValue">The initial tab order value</param>
        /// <param name="itemUids">The items</param>
        public void SetTabOrder(int initialTabOrderValue, params string[] itemUids)
        {
            int newTabOrderValue = initialTabOrderValue;

            foreach (string itemUid in itemUids)
            {
                // Only edit, extended edit and combo box items get a tab order, and the counter
                // advances only for them. For example, uids edit, button, combo starting at 5 give
                // the edit 5 and the combo 6.
                switch (this.Items[itemUid].Type)
                {
                    case BoFormItemTypes.it_EDIT: // 16
                    case BoFormItemTypes.it_EXTEDIT: // 118
                        this.EditTexts[itemUid].TabOrder = newTabOrderValue;
                        ++newTabOrderValue;
                        break;
                    case BoFormItemTypes.it_COMBO_BOX: // 113
                        this.ComboBoxes[itemUid].TabOrder = newTabOrderValue;
                        ++newTabOrderValue;
                        break;
                }
            }
        }

        /// <summary>
        /// Set tab order for Edit Texts and Combo Boxes starting with the value 0
        /// </summary>
        /// <param name="itemUids">The item uids</param>
        public void SetTabOrder(params string[] itemUids)
        {
            SetTabOrder(0, itemUids);
        }

        /// <summary>
        /// Set tab order for Edit Texts and Combo Boxes starting with the initialTabOrderValue
        /// </summary>
        /// <param name="initialTabOrderValue">The initial tab order value</param>
        /// <param name="items">The items</param>
        public void SetTabOrder(int initialTabOrderValue, params FormItems.B1Item[] items)
        {
            int newTabOrderValue = initialTabOrderValue;

            foreach (FormItems.B1Item item in items)
            {
                switch (item.Type)
                {
                    case BoFormItemTypes.it_EDIT: // 16
                    case BoFormItemTypes.it_EXTEDIT: // 118
                        this.EditTexts[item.UniqueID].TabOrder = newTabOrderValue;
                        ++newTabOrderValue;
                        break;
                    case BoFormItemTypes.it_COMBO_BOX: // 113
                        this.ComboBoxes[item.UniqueID].TabOrder = newTabOrderValue;
                        ++newTabOrderValue;
                        break;
                }
            }
        }

        /// <summary>
        /// Set tab order for Edit Texts and Combo Boxes starting with the value 0
        /// </summary>
        /// <param name="items">The items</param>
        public void SetTabOrder(params FormItems.B1Item[] items)
        {
            SetTabOrder(0, items);
        }

        /// <summary>
        /// Gives a progress bar to the user when the form is opening for the first time - places static text on the middle of the form
        /// </summary>
        internal void BeginDesignNotification()
        {
            try
            {
                if (!this.CurrentlyInDesignNotificationMode)
                {
                    // The label is added once per mode cycle, centred in the client area. Update
                    // is called before Freeze so the label is drawn before further changes are
                    // held back.
                    FormItems.B1StaticText staticText = this.StaticTexts.Add(BeginDesignNotificationUid, SBO.AddonLogic.LRF.SboTranslation.LoadingWindowForTheFirstTime, 300);
                    int clientWidth = ClientWidth;
                    staticText.Left = (clientWidth / 2) - (staticText.Width / 2);
                    staticText.Top = (ClientHeight / 2) - (staticText.Height / 2);

                    Update();

                    // This Freeze returns an unfreezer that is not disposed here. The matching
                    // unfreeze is done by EndDesignNotification.
                    Freeze();

                    this.CurrentlyInDesignNotificationMode = true;
                }
            }
            catch
            {
                // On failure the form is unfrozen and the flag stays false, so a later call tries
                // again. The label may already exist from the failed attempt.
                UnFreeze();
            }
        }

        /// <summary>
        /// Ends the design notification of the form
        /// </summary>
        public void EndDesignNotification()
        {
            try
            {
                if (this.CurrentlyInDesignNotificationMode)
                {
                    this.StaticTexts[BeginDesignNotificationUid].Visible = false;
                    this.CurrentlyInDesignNotificationMode = false;
                    UnFreeze();
                }
            }
            catch
            {
                // Even if hiding the label fails, the mode is cleared and the form unfrozen, so a
                // form is never left frozen by this path.
                this.CurrentlyInDesignNotificationMode = false;
                UnFreeze();
            }
        }

        /// <summary>
        /// Adds the universal link button.
        /// </summary>
        [Obsolete("JDX 2015-10-12 - Use SBO.UI.Connection.SboApplication.OpenForm() instead. Better performance and can do the same.")]
        public void AddUniversalLinkButton()
        {
            bool found = false;
            int i = 0;

            FormItemCollections.UserDatasourceCollection datasources = UserDatasources;
            int count = datasources.Count;
            // This is a linear search for the hidden user data source, which makes
            // AddUniversalLinkButton safe to call more than once. A second call returns before
            // adding duplicate items.
            while (!found && i < count)
            {
                if (datasources[i].Uid == UniversalLinkButtonUdsUid)
                {
                    found = true;
                }
                else
                {
                    i++;
                }
            }

            if (found)
            {
                return;
            }

            // The data source, the edit text and the linked button must be created in this order.
            // The edit text binds to the data source uid, and the button links to the edit text
            // uid.
            datasources.Add(UniversalLinkButtonUdsUid, BoDataType.dt_LONG_TEXT, 100);

            FormItems.B1EditText editText = EditTexts.Add(UniversalLinkButtonEditUid, "Universal Linkdata", UniversalLinkButtonUdsUid);
            editText.AffectsFormMode = false;
            FormItems.B1LinkedButton linkedButton = LinkedButtons.Add(UniversalLinkButtonLinkUid,
                                                                    UniversalLinkButtonEditUid,
                                                                    BoLinkedObject.lf_Default);
            // A left of 10000 places both helper items far outside any normal form width, so they
            // exist and can be clicked from code but are not seen.
            editText.Left = 10000;
            linkedButton.Left = 10000;
        }

        /// <summary>
        /// Activates the universal link button on the current form.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="keyValue">The key value.</param>
        /// <exception cref="System.Exception">Not supported ObjectType</exception>
        [Obsolete("JDX 2015-10-12 - Use SBO.UI.Connection.SboApplication.OpenForm() instead. Better performance and can do the same.")]
        public void ActivateUniversalLinkButton(string objectType, int keyValue)
        {
            ActivateUniversalLinkButton(objectType, keyValue.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Activates the universal link button on the current form.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="keyValue">The key value as a string.</param>
        /// <exception cref="System.Exception">Not supported ObjectType</exception>
        [Obsolete("JDX 2015-10-12 - Use SBO.UI.Connection.SboApplication.OpenForm() instead. Better performance and can do the same.")]
        public void ActivateUniversalLinkButton(string objectType, string keyValue)
        {
            // This throws if AddUniversalLinkButton has not been called on this form first,
            // because the lookup by this uid then finds nothing.
            FormItems.B1LinkedButton linkBtn = LinkedButtons[UniversalLinkButtonLinkUid];
            switch (objectType)
            {
                case "143":
                    linkBtn.LinkedObject = (BoLinkedObject)143;
                    break;
                case "113":
                    linkBtn.LinkedObject = (BoLinkedObject)113;
                    break;
                case "131":
                    linkBtn.LinkedObject = (BoLinkedObject)131;
                    break;
                case "177":
                    linkBtn.LinkedObject = (BoLinkedObject)177;
                    break;
                case "80":
                    linkBtn.LinkedObject = (BoLinkedObject)80;
                    break;
                case "181":
                    linkBtn.LinkedObject = (BoLinkedObject)181;
                    break;
                case "182":
                    linkBtn.LinkedObject = (BoLinkedObject)182;
                    break;
                case "187":
                    linkBtn.LinkedObject = (BoLinkedObject)187;
                    break;
                case "78":
                    linkBtn.LinkedObject = (BoLinkedObject)78;
                    break;
                case "2":
                    linkBtn.LinkedObject = (BoLinkedObject)2;
                    break;
                case "133":
                    linkBtn.LinkedObject = (BoLinkedObject)133;
                    break;
                case "161":
                    linkBtn.LinkedObject = (BoLinkedObject)161;
                    break;
                case "57":
                    linkBtn.LinkedObject = (BoLinkedObject)57;
                    break;
                case "122":
                    linkBtn.LinkedObject = (BoLinkedObject)122;
                    break;
                case "120":
                    linkBtn.LinkedObject = (BoLinkedObject)120;
                    break;
                case "121":
                    linkBtn.LinkedObject = (BoLinkedObject)121;
                    break;
                case "33":
                    linkBtn.LinkedObject = (BoLinkedObject)33;
                    break;
                case "170":
                    linkBtn.LinkedObject = (BoLinkedObject)170;
                    break;
                case "132":
                    linkBtn.LinkedObject = (BoLinkedObject)132;
                    break;
                case "36":
                    linkBtn.LinkedObject = (BoLinkedObject)36;
                    break;
                case "73":
                    linkBtn.LinkedObject = (BoLinkedObject)73;
                    break;
                case "16":
                    linkBtn.LinkedObject = (BoLinkedObject)16;
                    break;
                case "15":
                    linkBtn.LinkedObject = (BoLinkedObject)15;
                    break;
                case "49":
                    linkBtn.LinkedObject = (BoLinkedObject)49;
                    break;
                case "25":
                    linkBtn.LinkedObject = (BoLinkedObject)25;
                    break;
                case "3":
                    linkBtn.LinkedObject = (BoLinkedObject)3;
                    break;
                case "112":
                    linkBtn.LinkedObject = (BoLinkedObject)112;
                    break;
                case "71":
                    linkBtn.LinkedObject = (BoLinkedObject)71;
                    break;
                case "196":
                    linkBtn.LinkedObject = (BoLinkedObject)196;
                    break;
                case "171":
                    linkBtn.LinkedObject = (BoLinkedObject)171;
                    break;
                case "125":
                    linkBtn.LinkedObject = (BoLinkedObject)125;
                    break;
                case "183":
                    linkBtn.LinkedObject = (BoLinkedObject)183;
                    break;
                case "111":
                    linkBtn.LinkedObject = (BoLinkedObject)111;
                    break;
                case "1":
                    linkBtn.LinkedObject = (BoLinkedObject)1;
                    break;
                case "60":
                    linkBtn.LinkedObject = (BoLinkedObject)60;
                    break;
                case "59":
                    linkBtn.LinkedObject = (BoLinkedObject)59;
                    break;
                case "20":
                    linkBtn.LinkedObject = (BoLinkedObject)20;
                    break;
                case "21":
                    linkBtn.LinkedObject = (BoLinkedObject)21;
                    break;
                case "139":
                    linkBtn.LinkedObject = (BoLinkedObject)139;
                    break;
                case "186":
                    linkBtn.LinkedObject = (BoLinkedObject)186;
                    break;
                case "69":
                    linkBtn.LinkedObject = (BoLinkedObject)69;
                    break;
                case "138":
                    linkBtn.LinkedObject = (BoLinkedObject)138;
                    break;
                case "176":
                    linkBtn.LinkedObject = (BoLinkedObject)176;
                    break;
                case "14":
                    linkBtn.LinkedObject = (BoLinkedObject)14;
                    break;
                case "13":
                    linkBtn.LinkedObject = (BoLinkedObject)13;
                    break;
                case "106":
                    linkBtn.LinkedObject = (BoLinkedObject)106;
                    break;
                case "52":
                    linkBtn.LinkedObject = (BoLinkedObject)52;
                    break;
                case "4":
                    linkBtn.LinkedObject = (BoLinkedObject)4;
                    break;
                case "30":
                    linkBtn.LinkedObject = (BoLinkedObject)30;
                    break;
                case "28":
                    linkBtn.LinkedObject = (BoLinkedObject)28;
                    break;
                case "62":
                    linkBtn.LinkedObject = (BoLinkedObject)62;
                    break;
                case "17":
                    linkBtn.LinkedObject = (BoLinkedObject)17;
                    break;
                case "206":
                    linkBtn.LinkedObject = (BoLinkedObject)206;
                    break;
                case "159":
                    linkBtn.LinkedObject = (BoLinkedObject)159;
                    break;
                case "147":
                    linkBtn.LinkedObject = (BoLinkedObject)147;
                    break;
                case "40":
                    linkBtn.LinkedObject = (BoLinkedObject)40;
                    break;
                case "184":
                    linkBtn.LinkedObject = (BoLinkedObject)184;
                    break;
                case "156":
                    linkBtn.LinkedObject = (BoLinkedObject)156;
                    break;
                case "76":
                    linkBtn.LinkedObject = (BoLinkedObject)76;
                    break;
                case "215":
                    linkBtn.LinkedObject = (BoLinkedObject)215;
                    break;
                case "202":
                    linkBtn.LinkedObject = (BoLinkedObject)202;
                    break;
                case "66":
                    linkBtn.LinkedObject = (BoLinkedObject)66;
                    break;
                case "61":
                    linkBtn.LinkedObject = (BoLinkedObject)61;
                    break;
                case "63":
                    linkBtn.LinkedObject = (BoLinkedObject)63;
                    break;
                case "18":
                    linkBtn.LinkedObject = (BoLinkedObject)18;
                    break;
                case "19":
                    linkBtn.LinkedObject = (BoLinkedObject)19;
                    break;
                case "22":
                    linkBtn.LinkedObject = (BoLinkedObject)22;
                    break;
                case "540000006":
                    // This type and the next one are cast from the parsed string rather than from
                    // a literal; the resulting value is the same number.
                    linkBtn.LinkedObject = (BoLinkedObject)Convert.ToInt32(objectType);
                    break;
                case "1470000113":
                    linkBtn.LinkedObject = (BoLinkedObject)Convert.ToInt32(objectType);
                    break;
                case "23":
                    linkBtn.LinkedObject = (BoLinkedObject)23;
                    break;
                case "24":
                    linkBtn.LinkedObject = (BoLinkedObject)24;
                    break;
                case "34":
                    linkBtn.LinkedObject = (BoLinkedObject)34;
                    break;
                case "86":
                    linkBtn.LinkedObject = (BoLinkedObject)86;
                    break;
                case "53":
                    linkBtn.LinkedObject = (BoLinkedObject)53;
                    break;
                case "198":
                    linkBtn.LinkedObject = (BoLinkedObject)198;
                    break;
                case "97":
                    linkBtn.LinkedObject = (BoLinkedObject)97;
                    break;
                case "128":
                    linkBtn.LinkedObject = (BoLinkedObject)128;
                    break;
                case "94":
                    linkBtn.LinkedObject = (BoLinkedObject)94;
                    break;
                case "191":
                    linkBtn.LinkedObject = (BoLinkedObject)191;
                    break;
                case "189":
                    linkBtn.LinkedObject = (BoLinkedObject)189;
                    break;
                case "190":
                    linkBtn.LinkedObject = (BoLinkedObject)190;
                    break;
                case "7":
                    linkBtn.LinkedObject = (BoLinkedObject)7;
                    break;
                case "85":
                    linkBtn.LinkedObject = (BoLinkedObject)85;
                    break;
                case "162":
                    linkBtn.LinkedObject = (BoLinkedObject)162;
                    break;
                case "67":
                    linkBtn.LinkedObject = (BoLinkedObject)67;
                    break;
                case "200":
                    linkBtn.LinkedObject = (BoLinkedObject)200;
                    break;
                case "55":
                    linkBtn.LinkedObject = (BoLinkedObject)55;
                    break;
                case "12":
                    linkBtn.LinkedObject = (BoLinkedObject)12;
                    break;
                case "93":
                    linkBtn.LinkedObject = (BoLinkedObject)93;
                    break;
                case "114":
                    linkBtn.LinkedObject = (BoLinkedObject)114;
                    break;
                case "110":
                    linkBtn.LinkedObject = (BoLinkedObject)110;
                    break;
                case "5":
                    linkBtn.LinkedObject = (BoLinkedObject)5;
                    break;
                case "135":
                    linkBtn.LinkedObject = (BoLinkedObject)135;
                    break;
                case "46":
                    linkBtn.LinkedObject = (BoLinkedObject)46;
                    break;
                case "64":
                    linkBtn.LinkedObject = (BoLinkedObject)64;
                    break;
                case "178":
                    linkBtn.LinkedObject = (BoLinkedObject)178;
                    break;
                case "68":
                    linkBtn.LinkedObject = (BoLinkedObject)68;
                    break;
                case "1250000001":
                    linkBtn.LinkedObject = (BoLinkedObject)1250000001;
                    break;
                default:
                    // An unknown object type throws here, before the edit text is touched, so the
                    // stored key value is left unchanged.
                    throw new Exception("Not supported ObjectType");
            }
            EditTexts[UniversalLinkButtonEditUid].Value = keyValue;
            // The hidden edit text must hold the key before the click, because the linked button
            // opens the object whose key is in the edit text it is linked to.
            linkBtn.Click();

            // The link button is clicked a second time only when this form is still the active one
            // after the first click, and only once per pair of calls. The flag is cleared before
            // the recursive call, so that call falls into the else branch, sets the flag back to
            // true and returns. The next call from outside therefore starts fresh.
            if (UniqueID == ActiveForm.UniqueID && _firstTryActivateUniversalFunction)
            {
                // Not ok! This can crash at this point the InnerForm.TypeEx has not yet updated itself!
                _firstTryActivateUniversalFunction = false;
                ActivateUniversalLinkButton(objectType, keyValue);
            }
            else
            {
                // This can only happend if the form was not active so now it is!
                _firstTryActivateUniversalFunction = true;
            }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Gets all forms of the specified type.
        /// </summary>
        /// <returns>An array of all forms of the given type.</returns>
        /// <param name="formType">The specified form type.</param>
        /// <example>
        /// The following example shows how to run the .GetFormsOfType(string) method.
        /// <code language="CS">
        /// // To demonstrate the .GetFormsOfType(string) method we will try
        /// // to get all purchase order forms and log how many was found.
        ///
        /// // Get forms that are of type 'Purchase Order'.
        /// B1Form[] forms = B1Form.GetFormsOfType("142");
        ///
        /// // Print resuts.
        /// SBO.Logging.Log.WriteDefaultLogEntry("Found " + forms.Length + " forms of type Purchase Order.");
        /// </code>
        /// <code language="VB">
        /// <![CDATA[
        /// ' To demonstrate the .GetFormsOfType(string) method we will try
        /// ' to get all purchase order forms and log how many was found.
        ///
        /// ' Get forms that are of type 'Purchase Order'.
        /// Dim forms__1 As B1Form() = B1Form.GetFormsOfType("142")
        ///
        /// ' Print resuts.
        /// SBO.Logging.Log.WriteDefaultLogEntry("Found " & forms.Length + " forms of type Purchase Order.")
        /// ]]>
        /// </code>
        /// </example>
        public static B1Form[] GetFormsOfType(string formType)
        {
            List<B1Form> returnForms = new List<B1Form>();

            Forms sboForms = Connection.SboApplication.Forms;
            // A form is included only when its TypeEx matches exactly, so the comparison is
            // case-sensitive.
            for (int i = 0; i < sboForms.Count; i++)
            {
                Form innerForm = sboForms.Item(i);
                // Because we can't put the ref to the comparer in the deconstructor we have to compare value manually
                if (innerForm.TypeEx == formType)
                {
                    returnForms.Add(new B1Form(innerForm));
                }
            }

            return returnForms.ToArray();
        }

        /// <summary>
        /// Gets the first form of the specified type.
        /// </summary>
        /// <returns></returns>
        /// <param name="formType">The specified form type.</param>
        public static B1Form GetFirstFormOfType(string formType)
        {
            Forms sboForms = Connection.SboApplication.Forms;
            for (int i = 0; i < sboForms.Count; i++)
            {
                Form innerForm = sboForms.Item(i);
                // Because we can't put the ref to the comparer in the deconstructor we have to compare value manually
                if (innerForm.TypeEx == formType)
                {
                    return new B1Form(innerForm);
                }
            }

            return null;
        }

        /// <summary>
        /// Determines whether any form of type the specified form type is open.
        /// </summary>
        /// <param name="formType">Type of the form.</param>
        /// <returns>
        /// 	<c>true</c> if any form of type the specified form type is open; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAnyFormOfTypeOpen(string formType)
        {
            Forms sboForms = Connection.SboApplication.Forms;
            for (int i = 0, numberOfForms = sboForms.Count; i < numberOfForms; i++)
            {
                if (sboForms.Item(i).TypeEx == formType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets all open forms.
        /// </summary>
        /// <returns>
        /// An <see cref="System.Array"/>b containing all open forms.
        /// </returns>
        public static B1Form[] GetOpenForms()
        {
            List<B1Form> returnForms = new List<B1Form>();

            Forms sboForms = Connection.SboApplication.Forms;
            for (int i = 0; i < sboForms.Count; i++)
            {
                Form innerForm = sboForms.Item(i);
                returnForms.Add(new B1Form(innerForm));
            }

            // This copies the list into an array of the same length, in the same order as the
            // client's forms collection.
            B1Form[] b1Forms = new B1Form[returnForms.Count];
            for (int i = 0; i < returnForms.Count; i++)
            {
                b1Forms[i] = returnForms[i];
            }

            return b1Forms;
        }

        /// <summary>
        /// Gets all open Form UIDs.
        /// </summary>
        /// <returns>
        /// An <see cref="System.Array"/>b containing all open Form UIDs.
        /// </returns>
        public static string[] GetOpenFormsUIDs()
        {
            List<string> formUids = new List<string>();

            Forms sboForms = Connection.SboApplication.Forms;
            for (int i = 0; i < sboForms.Count; i++)
            {
                Form innerForm = sboForms.Item(i);
                formUids.Add(innerForm.UniqueID);
            }

            string[] strForms = new string[formUids.Count];

            for (int i = 0; i < formUids.Count; i++)
            {
                strForms[i] = formUids[i];
            }

            return strForms;
        }

        public static bool IsFormOpen(string formUid, bool selectIfOpen)
        {
            B1Form form;
            return IsFormOpen(formUid, selectIfOpen, out form);
        }

        /// <summary>
        /// Determines whether the specified form is open.
        /// </summary>
        /// <param name="formUid">The form UID.</param>
        /// <param name="selectIfOpen">if set to <c>true</c> select the form if it is open.</param>
        /// <param name="foundForm">The found form.</param>
        /// <returns>
        /// 	<c>true</c> if the specified form is open; otherwise, <c>false</c>.
        /// </returns>
        /// <example>
        /// The following example shows how to run the .IsFormOpen(string,bool) method.
        /// <code language="CS">
        /// // Check if the Form 'form_470' is open (But don't select it if it is open).
        /// if(B1Form.IsFormOpen("form_470", false))
        /// {
        ///    // Show messagebox to user.
        ///    SBO.Logging.Log.WriteDefaultLogEntry("The specified form is open!", true);
        /// }
        /// </code>
        /// <code language="VB">
        /// <![CDATA[
        /// ' Check if the Form 'form_470' is open (But don't select it if it is open).
        /// If B1Form.IsFormOpen("form_470", False) Then
        ///    ' Show messagebox to user.
        ///    SBO.Logging.Log.WriteDefaultLogEntry("The specified form is open!", True)
        /// End If
        /// ]]>
        /// </code>
        /// </example>
        public static bool IsFormOpen(string formUid, bool selectIfOpen, out B1Form foundForm, int numberOfTries = 0)
        {
            try
            {
                foundForm = null;
                int i = 0;
                bool foundFormWithUid = false;
                Forms sboForms = Connection.SboApplication.Forms;
                // Count is read again on every pass. The loop stops at the first form with the
                // uid.
                while (!foundFormWithUid && i < sboForms.Count)
                {
                    Form form = sboForms.Item(i);
                    if (form.UniqueID == formUid)
                    {
                        foundFormWithUid = true;
                        foundForm = new B1Form(form);
                        if (selectIfOpen && !form.Selected)
                        {
                            // Selection happens only when asked for and only if the form is not
                            // already selected.
                            sboForms.Item(formUid).Select();
                        }
                    }
                    else
                    {
                        ++i;
                    }
                }
                return foundFormWithUid;
            }
            catch
            {
                // The first attempt runs with numberOfTries at 0 and retries recurse with 10 ms
                // pauses, so up to four attempts are made before the last error is rethrown.
                if (numberOfTries >= 3)
                {
                    throw;
                }
                System.Threading.Thread.Sleep(10);
                numberOfTries++;
                return IsFormOpen(formUid, selectIfOpen, out foundForm, numberOfTries);
            }
        }

        /// <summary>
        /// Determines whether the specified form is of the specified <see cref="FormType"/>.
        /// </summary>
        /// <param name="form">The form.</param>
        /// <param name="formType">Type of the form.</param>
        /// <returns>
        /// 	<c>true</c> if the specified form is of the specified form type; otherwise, <c>false</c>.
        /// </returns>
        /// <example>
        /// The following example shows how to run the .IsFormType(Form,string) method.
        /// <code language="CS">
        /// // Check if the current form is a Purchase Request Form.
        /// if (B1Form.IsFormType(pVal.FormTypeEx, "1470000200"))
        /// {
        ///    // Show messagebox.
        ///    SBO.Logging.Log.WriteDefaultLogEntry("Current form is a Purchase Request Form!");
        /// }
        /// </code>
        /// <code language="VB">
        /// <![CDATA[
        /// ' Check if the current form is a Purchase Request Form.
        /// If B1Form.IsFormType(pVal.FormTypeEx, "1470000200") Then
        ///    ' Show messagebox.
        ///    SBO.Logging.Log.WriteDefaultLogEntry("Current form is a Purchase Request Form!")
        /// End If
        /// ]]>
        /// </code>
        /// </example>
        public static bool IsFormType(SAPbouiCOM.Form form, string formType)
        {
            return form.TypeEx == formType;
        }

        /// <summary>
        /// Determines whether the specified form is of the specified <see cref="FormType"/>.
        /// </summary>
        /// <param name="form">The form.</param>
        /// <param name="formType">Type of the form.</param>
        /// <returns>
        /// 	<c>true</c> if the specified form is of the specified form type; otherwise, <c>false</c>.
        /// </returns>
        /// <example>
        /// The following example shows how to run the .IsFormType(B1Form,string) method.
        /// <code language="CS">
        /// // Check if the current form is a Purchase Request Form.
        /// if (B1Form.IsFormType(pVal.FormTypeEx, "1470000200"))
        /// {
        ///    // Show messagebox.
        ///    SBO.Logging.Log.WriteDefaultLogEntry("Current form is a Purchase Request Form!");
        /// }
        /// </code>
        /// <code language="VB">
        /// <![CDATA[
        /// ' Check if the current form is a Purchase Request Form.
        /// If B1Form.IsFormType(pVal.FormTypeEx, "1470000200") Then
        ///    ' Show messagebox.
        ///    SBO.Logging.Log.WriteDefaultLogEntry("Current form is a Purchase Request Form!")
        /// End If
        /// ]]>
        /// </code>
        /// </example>
        public static bool IsFormType(B1Form form, string formType)
        {
            return form.InnerForm.TypeEx == formType;
        }

        /// <summary>
        /// Generates a unique form UID.
        /// </summary>
        /// <param name="wantedFormUid">The wanted form UID.</param>
        /// <returns></returns>
        [Obsolete]
        public static string GenerateUniqueFormUid(string wantedFormUid)
        {
            if (!IsFormOpen(wantedFormUid, false))
            {
                return wantedFormUid;
            }
            bool wereGood = false;
            int suffix = 0;
            while (!wereGood)
            {
                // The suffix starts at 0. For example, if "frm" is open the candidate becomes
                // "frm0", then "frm1", and so on until a uid is free.
                if (!IsFormOpen(wantedFormUid + suffix, false))
                {
                    wantedFormUid = wantedFormUid + suffix;
                    wereGood = true;
                }
                else
                {
                    suffix++;
                }
            }
            return wantedFormUid;
        }

        /// <summary>
        /// Generates a unique form UID.
        /// </summary>
        /// <returns></returns>
        public static string GenerateUniqueFormUid()
        {
            // The N format gives 32 hex digits with no hyphens.
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Gets the specified form.
        /// </summary>
        /// <param name="formUid">The wanted form UID.</param>
        /// <returns>The <see cref="B1Form"/> with the specified string as its UID.</returns>
        public static B1Form GetForm(string formUid)
        {
            try
            {
                // Any lookup error, including an unknown uid, becomes FormNotFoundException with
                // the original error as its inner exception.
                return new B1Form(Connection.SboApplication.Forms.Item(formUid));
            }
            catch (Exception exception)
            {
                throw new FormNotFoundException(formUid, exception);
            }
        }

        /// <summary>
        /// Gets a <see cref="B1Form"/> object from an XML file generated from the layout editor.
        /// </summary>
        /// <param name="formType">Type of the form.</param>
        /// <returns>
        /// A <see cref="B1Form"/> containing the XML loaded.
        /// </returns>
        public static B1Form GetFromXml(string formType)
        {
            return GetFromXmlUsingPath(string.Format("{0}\\{1}_{2}.xml", Addon.AddonData.GetUserCachedDataFolder(), formType, Addon.LanguageIdentifier));
        }

        /// <summary>
        /// Closes all forms of specific formtype.
        /// </summary>
        /// <param name="formType">The TypeEx of the forms to close.</param>
        public static void CloseFormsOfType(string formType)
        {
            // The forms are collected first and then closed, so closing does not disturb the walk
            // over the client's forms collection.
            B1Form[] forms = GetFormsOfType(formType);
            foreach (B1Form form in forms)
            {
                form.Close();
            }
        }

        /// <summary>
        /// Gets a <see cref="B1Form"/> object from an XML file generated from the layout editor.
        /// </summary>
        /// <param name="formType">Type of the form.</param>
        /// <param name="path">The path.</param>
        /// <returns>A <see cref="B1Form"/> containing the XML loaded.</returns>
        /// <exception cref="XmlException"> Form path contains XML errors</exception>
        [Obsolete("No longer need formType use GetFromXmlUsingPath instead")]
        public static B1Form GetFromXml(string formType, string path)
        {
            // In XML mode no cached layout is used, and the caller receives null.
            if (AddonLogic.AddonData.IsXmlMode)
            {
                return null;
            }

            try
            {
                // A missing file returns null. A file that fails to parse as XML is deleted and
                // null is returned, so the caller builds the form again and a new cache can be
                // written. If the delete fails, the parse error is thrown instead.
                return File.Exists(path) ? new B1Form(path, GenerateUniqueFormUid()) : null;
            }
            catch (XmlException xmlEx)
            {
                try
                {
                    File.Delete(path);
                    return null;
                }
                catch (Exception)
                {
                    throw xmlEx;
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="B1Form"/> object from an XML file generated from the layout editor.
        /// </summary>
        /// <returns>
        /// A <see cref="B1Form"/> containing the XML loaded.
        /// </returns>
        /// <exception cref="XmlException"> Form path contains XML errors</exception>
        public static B1Form GetFromXmlUsingPath(string path)
        {
            if (AddonLogic.AddonData.IsXmlMode)
            {
                return null;
            }

            try
            {
                return File.Exists(path) ? new B1Form(path, GenerateUniqueFormUid()) : null;
            }
            catch (XmlException xmlEx)
            {
                try
                {
                    File.Delete(path);
                    return null;
                }
                catch (Exception)
                {
                    throw xmlEx;
                }
            }
        }

        public override string ToString()
        {
            try
            {
                // If any property read fails, for example on a closed form, the default object
                // text is returned instead.
                return string.Format("{0} - {1} ({2}x{3})", this.TypeEx, this.Title, this.Width, this.Height);
            }
            catch (Exception)
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Finds whether the form type is a typical system form or not.
        /// </summary>
        /// <param name="formTypeEx">The FormTypeEx of the form.</param>
        /// <param name="eventForm">The form of the event, to use if the form type is unknown.</param>
        /// <returns>
        /// True or false
        /// </returns>
        public static bool IsSystemForm(string formTypeEx, B1Form eventForm)
        {
            switch (formTypeEx)
            {
                // General ID Forms
                case "134":
                case "651":
                case "179":
                case "140":
                case "65300":
                case "65308":
                case "133":
                case "60090":
                case "139":
                case "149":
                case "60091":
                case "180":
                case "181":
                case "65301":
                case "65309":
                case "143":
                case "182":
                case "141":
                case "992":
                case "540000988":
                case "142":
                case "60092":
                case "150":
                case "170":
                case "426":
                case "320":
                case "60110":
                case "60150":
                case "60126":
                case "60120":
                case "65211":
                case "672":
                case "65213":
                case "65214":
                case "392":
                case "390":
                case "670":
                case "800":
                case "60100":
                case "720":
                case "721":
                case "940":
                case "0":
                case "146":
                case "196":
                case "3007":
                case "60004":
                case "11109":
                    return true;
                default:
                    try
                    {
                        // Types starting with BOY in any letter case count as non-system without
                        // touching eventForm, so eventForm may be null for them. For other unknown
                        // types it must not be null.
                        if (formTypeEx.ToUpperInvariant().StartsWith("BOY"))
                            return false;

                        // Any error reading IsSystem from the form is wrapped with the form type
                        // in the message.
                        return eventForm.IsSystem;
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("Error finding IsSystemForm for formtype '{0}' ({1})", formTypeEx, ex.Message), ex);
                    }
            }
        }

        /// <summary>
        /// If the current language is Hebrew, reverse the left so that it is mirrored from the right (because Hebrew is read from right to left)
        /// </summary>
        public void AddSupportForHebrewLanguage()
        {
            if (Addon.CurrentRunningLanguage == BoLanguages.ln_Hebrew) // 1
            {
                int clientWidth = ClientWidth;
                for (int i = 0; i < Items.Count; i++)
                {
                    FormItems.B1Item item = Items[i];
                    // Each left edge is mirrored across the client width. For example, with a
                    // client width of 500, an item at left 10 that is 100 wide moves to 500 - 10 -
                    // 100, which is 390. Running this twice restores the original layout.
                    item.Left = clientWidth - item.Left - item.Width;
                }
            }
        }

        /// <summary>
        /// Add the DLL Version and SBO Version to the title
        /// </summary>
        public void AddEnviromentInformationToTitle()
        {
            try
            {
                // The 64 bit marker is added only from this client version up. Below it, and in
                // the 32 bit case, the same plain suffix is appended.
                if (SboVersion.Raw >= 900046)
                {
                    if (AddonProcess.Is64BitProcess)
                    {
                        Title += string.Format(" (v.{0} - 64 bit) [{1}]", Addon.AddonData.AddOnVersion, SboVersion.Raw);
                    }
                    else
                    {
                        Title += string.Format(" (v.{0}) [{1}]", Addon.AddonData.AddOnVersion, SboVersion.Raw);
                    }
                }
                else
                {
                    Title += string.Format(" (v.{0}) [{1}]", Addon.AddonData.AddOnVersion, SboVersion.Raw);
                }

                // Check for expired maintenance
                try
                {
                    // Any error while reading the licence is ignored, so the title keeps the
                    // version suffix already added.
                    if (Addon.License.Status == SboLicenseStatus.AccessGranted && Addon.License.AdditionalData.MaintenanceTo < DateTime.Today)
                    {
                        Title += string.Format(" [Out of maintenance]");
                    }
                }
                catch { }
            }
            catch
            {
            }
        }

        #endregion

        public static B1Form GetParentFormToSidebar(string udfFormUid)
        {
            Forms sboForms = Connection.SboApplication.Forms;
            for (int i = 0, numberOfForms = sboForms.Count; i < numberOfForms; i++)
            {
                Form innerForm = sboForms.Item(i);
                // This returns the first form whose sidebar uid matches, or null if there is none.
                if (innerForm.UDFFormUID == udfFormUid)
                {
                    return new B1Form(innerForm);
                }
            }
            return null;
        }

        /// <summary>
        /// Mass hide items so they are not visible, and insertable.
        /// </summary>
        /// <param name="itemUids"></param>
        public void MassHide(params string[] itemUids)
        {
            MassShowHide(itemUids, false);
        }

        /// <summary>
        /// Mass show items so they are visible, and insertable.
        /// </summary>
        /// <param name="itemUids"></param>
        public void MassShow(params string[] itemUids)
        {
            MassShowHide(itemUids, true);
        }

        private void MassShowHide(IEnumerable<string> itemUids, bool visible)
        {
            foreach (string itemUid in itemUids)
            {
                // The lookups run one by one, so an unknown uid throws part way through and leaves
                // the earlier items already changed.
                Items[itemUid].Visible = visible;
            }
        }

        /// <summary>
        /// Mass enable items so they are visible, editable, and has focus.
        /// </summary>
        /// <param name="itemUids"></param>
        public void MassEnable(params string[] itemUids)
        {
            MassEnableDisable(itemUids, true);
        }

        /// <summary>
        /// Mass disable items so they are visible, but retain their value and won't have focus.
        /// </summary>
        /// <param name="itemUids"></param>
        public void MassDisable(params string[] itemUids)
        {
            MassEnableDisable(itemUids, false);
        }

        private void MassEnableDisable(IEnumerable<string> itemUids, bool enabled)
        {
            foreach (string itemUid in itemUids)
            {
                Items[itemUid].Enabled = enabled;
            }
        }

        internal void FocusOffScreenDummyField()
        {
            FormItems.B1Item dummyEditText;
            try
            {
                // The dummy field is created only the first time, when the lookup throws. Later
                // calls reuse it.
                dummyEditText = this.Items[OffScreenFocusFieldUid];
            }
            catch (Exception)
            {
                dummyEditText = this.EditTexts.Add(OffScreenFocusFieldUid, string.Empty);
                dummyEditText.MoveOffScreen();
            }

            dummyEditText.Focus();
        }

        /// <summary>
        /// Used to test whether a form is safe to load the Widget OpenButton Item on.
        /// </summary>
        public bool IsWidgetForm
        {
            get
            {
                if (_cachedIsWidgetForm.HasValue) return _cachedIsWidgetForm.Value;

                try
                {
                    // The list of form types known to lack the widget item is static and shared by
                    // every wrapper. One failed lookup marks the whole form type, so other forms
                    // of that type are never checked again.
                    if (_formsThatAreNotWidgetForms == null) _formsThatAreNotWidgetForms = new List<string>();

                    // A type already in the list returns false without setting the per instance
                    // cache, so this check runs on each call.
                    if (_formsThatAreNotWidgetForms.Contains(TypeEx))
                    {
                        return false;
                    }
                    
                    // Only the presence of this item matters. The lookup throws when it is
                    // missing, which sends control to the catch.
                    var foundItem = Items["PWC_SYS_ABOUT_ITM"];
                    _cachedIsWidgetForm = true;
                    return true;
                }
                catch
                {
                    if (!_formsThatAreNotWidgetForms.Contains(TypeEx))
                    {
                        _formsThatAreNotWidgetForms.Add(TypeEx);
                    }

                    _cachedIsWidgetForm = false;
                    return false;
                }
            }
        }

        public B1Form GetSidebar()
        {
            var udfFormUid = UdfFormUid;

            if (string.IsNullOrEmpty(udfFormUid))
            {
                B1MenuItem.ActivateMenuItem("6913");
            }

            udfFormUid = UdfFormUid;

            if (string.IsNullOrEmpty(udfFormUid))
            {
                return null;
            }
            return GetForm(udfFormUid);
        }

        /// <summary>
        /// Gets a <see cref="B1Form"/> object from an XML file generated from the layout editor. Used for LogInstance.
        /// </summary>
        /// <param name="formType">Type of the form.</param>
        /// <returns>
        /// A <see cref="B1Form"/> containing the XML loaded.
        /// </returns>
        public static B1Form GetFromXmlAsLogInstance(string formType, List<LogInstanceTableReplace> logInstanceTableReplaces)
        {
            string xmlPath = string.Format("{0}\\{1}_{2}.xml", Addon.AddonData.GetUserCachedDataFolder(), formType, Addon.LanguageIdentifier);

            try
            {
                return File.Exists(xmlPath)
                           ? new B1Form(xmlPath, GenerateUniqueFormUid(), logInstanceTableReplaces)
                           : null;
            }
            catch (XmlException xmlEx)
            {
                try
                {
                    File.Delete(xmlPath);
                    return null;
                }
                catch (Exception)
                {
                    throw xmlEx;
                }
            }
        }

        public static T GetFormInstance<T>(string uniqueId)
        {
            return AddonLogic.ModuleFormAdapterExFormController.GetFormFromUniqueId<T>(uniqueId);
        }

        public static T GetFormInstance<T>(string uniqueId, string formType)
        {
            return AddonLogic.ModuleFormAdapterExFormController.GetFormFromUniqueId<T>(uniqueId, formType);
        }

        private class FormUnfreezer : IDisposable
        {
            private readonly B1Form _form;

            public FormUnfreezer(B1Form form)
            {
                _form = form;
            }

            public void Dispose()
            {
                try
                {
                    _form.UnFreeze();
                }
                catch (Exception e)
                {
                    // Disposing after the form has been closed is tolerated. Any other error is
                    // rethrown.
                    if (e.Message != "Form - Invalid Form")
                    {
                        throw;
                    }
                }
            }
        }
    }
}
