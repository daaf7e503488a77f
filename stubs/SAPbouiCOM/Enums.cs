// Stand-in for the SAP Business One client's UI API (SAPbouiCOM): the enumerations the add-on code uses.
namespace SAPbouiCOM
{
    public enum BoFormMode
    {
        fm_FIND_MODE = 0,
        fm_OK_MODE = 1,
        fm_UPDATE_MODE = 2,
        fm_ADD_MODE = 3
    }

    public enum BoFormBorderStyle
    {
        fbs_Sizable = 0,
        fbs_FixedNoTitle = 3,
        fbs_Fixed = 4
    }

    public enum BoFormStateEnum
    {
        fs_Minimized = 1,
        fs_Maximized = 2,
        fs_Restore = 3
    }

    public enum BoAutoFormMode
    {
        afm_Ok = 1,
        afm_Add = 2,
        afm_Find = 4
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
        it_COMBO_BOX = 113,
        it_LINKED_BUTTON = 116,
        it_PICTURE = 117,
        it_EXTEDIT = 118,
        it_MATRIX = 127,
        it_GRID = 128
    }

    public enum BoDataType
    {
        dt_LONG_NUMBER = 0,
        dt_SHORT_NUMBER = 1,
        dt_LONG_TEXT = 8,
        dt_SHORT_TEXT = 9
    }

    /// <summary>Linked object types; the code casts the client's object type numbers into it.</summary>
    public enum BoLinkedObject
    {
        /// <summary>
        /// Only these two members exist in this stub; the client's enumeration also names its
        /// linked object types.
        /// </summary>
        lf_Default = -2,
        lf_None = -1
    }

    public enum BoLanguages
    {
        ln_Hebrew = 1,
        ln_English = 3,
        ln_Danish = 11
    }

    /// <summary>
    /// Only some of the client's event types are listed in this stub.
    /// </summary>
    public enum BoEventTypes
    {
        et_ITEM_PRESSED = 1,
        et_COMBO_SELECT = 5,
        et_CLICK = 6,
        et_DOUBLE_CLICK = 7,
        et_VALIDATE = 10,
        et_FORM_LOAD = 16,
        et_FORM_UNLOAD = 17,
        et_FORM_ACTIVATE = 18,
        et_FORM_DEACTIVATE = 19,
        et_FORM_CLOSE = 20,
        et_FORM_RESIZE = 21,
        et_FORM_DATA_ADD = 33,
        et_RIGHT_CLICK = 66
    }

    public enum BoStatusBarMessageType
    {
        smt_Warning = 1,
        smt_Error = 2,
        smt_Success = 3
    }

    public enum BoMessageTime
    {
        bmt_Short = 0
    }

    public enum BoTextStyle
    {
        bts_Bold = 1
    }

    public enum BoFieldsType
    {
        ft_AlphaNumeric = 1,
        ft_Text = 3
    }

    public enum BoMatrixSelect
    {
        ms_Auto = 1,
        ms_Single = 2
    }

    public enum BoScrollBars
    {
        sb_Vertical = 2
    }

    public enum BoCellClickType
    {
        ct_Regular = 1,
        ct_Double = 2
    }

    public enum BoAutoManagedAttr
    {
        ama_Visible = 0,
        ama_Editable = 1
    }

    public enum BoModeVisualBehavior
    {
        mvb_True = 1,
        mvb_False = 2
    }

    public enum BoOrderType
    {
        ot_RowOrder = 0
    }

    public enum BoSearchKey
    {
        psk_Index = 0
    }

    public enum BoAppEventTypes
    {
        aet_ShutDown = 1,
        aet_CompanyChanged = 2,
        aet_LanguageChanged = 3,
        aet_ServerTerminition = 4
    }
}
