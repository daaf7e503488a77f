// Stand-in for the SAP Business One client's UI API (SAPbouiCOM): the enumerations the add-on code uses.
namespace SAPbouiCOM
{
    public enum BoFormMode
    {
        fm_FIND_MODE = 0,
        fm_OK_MODE = 1,
        fm_UPDATE_MODE = 2,
        fm_ADD_MODE = 3,
        fm_VIEW_MODE = 4,
        fm_PRINT_MODE = 5,
        fm_EDIT_MODE = 6
    }

    public enum BoFormBorderStyle
    {
        fbs_Sizable = 0,
        fbs_FixedNoTitle = 3,
        fbs_Fixed = 4,
        fbs_Floating = 6
    }

    public enum BoFormStateEnum
    {
        fs_Minimized = 1,
        fs_Maximized = 2,
        fs_Restore = 3
    }

    public enum BoAutoFormMode
    {
        afm_All = -1,
        afm_Ok = 1,
        afm_Add = 2,
        afm_Find = 4,
        afm_View = 8
    }

    public enum BoCreatableObjectType
    {
        cot_FormCreationParams = 1
    }

    public enum BoFormItemTypes
    {
        it_BUTTON = 4,
        it_STATIC = 8,
        it_EDIT = 16,
        it_FOLDER = 99,
        it_RECTANGLE = 100,
        it_ACTIVE_X = 102,
        it_PANE_COMBO_BOX = 104,
        it_COMBO_BOX = 113,
        it_LINKED_BUTTON = 116,
        it_PICTURE = 117,
        it_EXTEDIT = 118,
        it_CHECK_BOX = 121,
        it_OPTION_BUTTON = 122,
        it_MATRIX = 127,
        it_GRID = 128,
        it_BUTTON_COMBO = 129
    }

    public enum BoDataType
    {
        dt_LONG_NUMBER = 0,
        dt_SHORT_NUMBER = 1,
        dt_QUANTITY = 2,
        dt_PRICE = 3,
        dt_RATE = 4,
        dt_MEASURE = 5,
        dt_SUM = 6,
        dt_PERCENT = 7,
        dt_LONG_TEXT = 8,
        dt_SHORT_TEXT = 9,
        dt_DATE = 10
    }

    /// <summary>Linked object types; the code casts the client's object type numbers into it.</summary>
    public enum BoLinkedObject
    {
        lf_Default = -2,
        lf_None = -1,
        lf_UserDefinedObject = 0
    }

    public enum BoLanguages
    {
        ln_Hebrew = 1,
        ln_English = 3,
        ln_Danish = 11
    }

    public enum BoEventTypes
    {
        et_ITEM_PRESSED = 1,
        et_KEY_DOWN = 2,
        et_GOT_FOCUS = 3,
        et_LOST_FOCUS = 4,
        et_COMBO_SELECT = 5,
        et_CLICK = 6,
        et_DOUBLE_CLICK = 7,
        et_MATRIX_LINK_PRESSED = 8,
        et_VALIDATE = 10,
        et_FORM_LOAD = 16,
        et_FORM_UNLOAD = 17,
        et_FORM_ACTIVATE = 18,
        et_FORM_DEACTIVATE = 19,
        et_FORM_CLOSE = 20,
        et_FORM_RESIZE = 21,
        et_CHOOSE_FROM_LIST = 27,
        et_RIGHT_CLICK = 28,
        et_MENU_CLICK = 32,
        et_FORM_DATA_ADD = 33,
        et_FORM_DATA_UPDATE = 34,
        et_FORM_DATA_DELETE = 35,
        et_FORM_DATA_LOAD = 36,
        et_PRINT = 37,
        et_PRINT_DATA = 38,
        et_PROGRESS_BAR = 39,
        et_WIDGET = 40
    }

    public enum BoStatusBarMessageType
    {
        smt_None = -1,
        smt_Warning = 1,
        smt_Error = 2,
        smt_Success = 3
    }

    public enum BoMessageTime
    {
        bmt_Short = 0,
        bmt_Medium = 1,
        bmt_Long = 2
    }

    public enum BoTextStyle
    {
        bts_Bold = 1
    }

    public enum BoFieldsType
    {
        ft_NotDefined = 0,
        ft_AlphaNumeric = 1,
        ft_Integer = 2,
        ft_Text = 3,
        ft_Date = 4,
        ft_Float = 5
    }

    public enum BoMatrixSelect
    {
        ms_None = 0,
        ms_Auto = 1,
        ms_Single = 2,
        ms_NotSupported = 3
    }

    public enum BoScrollBars
    {
        sb_None = 0,
        sb_Horizontal = 1,
        sb_Vertical = 2,
        sb_Both = 3
    }

    public enum BoCellClickType
    {
        ct_Regular = 1,
        ct_Double = 2,
        ct_Linked = 3
    }

    public enum BoAutoManagedAttr
    {
        ama_Visible = 0,
        ama_Editable = 1
    }

    public enum BoModeVisualBehavior
    {
        mvb_Default = 0,
        mvb_True = 1,
        mvb_False = 2
    }

    public enum BoOrderType
    {
        ot_RowOrder = 0,
        ot_SelectionOrder = 1
    }

    public enum BoSearchKey
    {
        psk_Index = 0,
        psk_ByValue = 1,
        psk_ByDescription = 2
    }

    public enum BoModifiersEnum
    {
        mt_None = 0,
        mt_SHIFT = 1,
        mt_CTRL = 2,
        mt_ALT = 4
    }

    public enum BoAppEventTypes
    {
        aet_ShutDown = 1,
        aet_CompanyChanged = 2,
        aet_LanguageChanged = 3,
        aet_ServerTerminition = 4,
        aet_FontChanged = 5
    }
}
