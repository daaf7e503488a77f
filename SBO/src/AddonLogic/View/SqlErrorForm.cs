/*
 * Shows SQL that failed, with its error, in a read-only SAP form. The constructor sets up a fixed
 * 800 by 500 form and calls DesignForm, which stops early if the layout came from saved XML.
 * Otherwise it builds two long-text datasources, header and footer texts, two disabled text areas
 * and a close button, then saves the layout. OpenForm logs the exception, creates the form and
 * fills the header, the original error and the SQL while the form is frozen. EventItem closes the
 * form when its close button is pressed.
 */
using SBO.AddonLogic.LRF;
using SBO.AddonLogic.Model;
using SBO.Logging;
using SBO.UI;
using SBO.UI.Events;
using SAPbouiCOM;

namespace SBO.AddonLogic.View
{
    [B1Form(FormType)]
    public class SqlErrorForm : ModuleFormAdapterEx
    {
        #region Static Vars
        public const string FormType = "BOY_SBO_SQLREPORT_E";
        #endregion

        #region FormDesigner

        #region Structs

        private struct Button
        {
            public const string Close = "BOY_5";
        }
        private struct EditText
        {
            public const string SqlThatFailed = "BOY_3";
            public const string OriginalError = "BOY_6";
        }

        private struct StaticText
        {
            public const string Header = "BOY_1";
            public const string Footer = "BOY_2";
        }

        private struct UserDatasource
        {
            public const string SqlThatFailed = "BOY_4";
            public const string OriginalError = "BOY_7";
        }

        #endregion
        
        /// <summary>
        /// The early return skips adding items when the XML layout was loaded; without it the items
        /// would be added a second time.
        /// </summary>
        private void DesignForm()
        {
            if (LoadedFromXml())
                return;

            //DataSources
            UserDatasources.Add(UserDatasource.SqlThatFailed, BoDataType.dt_LONG_TEXT);
            UserDatasources.Add(UserDatasource.OriginalError, BoDataType.dt_LONG_TEXT);

            //Items
            var headerStaticText = StaticTexts.Add(StaticText.Header, SboTranslation.ErrorExecutingSql, 700);
            var footerStaticText = StaticTexts.Add(StaticText.Footer, SboTranslation.PleaseCheckTheAboveSqlInTheQueryGeneratorOrSqlManagementStudioToLocateTheError, 700);
            // The large area, 775 by 350, holds the SQL; the 775 by 50 area below it holds the
            // original error. Both are disabled, so they show text but cannot be edited.
            var sqlErrorEditText = EditTexts.AddTextArea(EditText.SqlThatFailed, string.Empty,UserDatasource.SqlThatFailed, 775, 350);
            sqlErrorEditText.Enabled = false;
            var errorEditText = EditTexts.AddTextArea(EditText.OriginalError, string.Empty, UserDatasource.OriginalError, 775, 50);
            errorEditText.Enabled = false;

            //Placement
            headerStaticText.Move(5, 5);
            sqlErrorEditText.PlaceBelow(headerStaticText);
            errorEditText.PlaceBelow(sqlErrorEditText);
            footerStaticText.PlaceBelow(errorEditText);
            // The close button id is what EventItem checks for before closing the form.
            Buttons.AddOk(Button.Close, SboTranslation.Close);

            AddSupportForHebrewLanguage();
            SaveToXML();
        }
        #endregion
        public SqlErrorForm() : base(SboTranslation.SQLError, BoFormBorderStyle.fbs_Fixed, 800, 500)
        {
            DesignForm();
        }

        /// <summary>
        /// Runs the base handling first; closing happens only for this form type and only when its
        /// close button is pressed.
        /// </summary>
        public override void EventItem(B1ItemEvent pVal)
        {
            base.EventItem(pVal);

            //Check if we are in the SQL error window
            if (pVal.FormTypeEx == FormType)
            {
                //Close button pressed
                if (pVal.IsItemPressed(Button.Close))
                {
                    Close();
                }
            }
        }


        /// <summary>
        /// Wraps raw SQL in a SqlErrorException whose message is SboTranslation.ErrorExecutingSql,
        /// so the header shows the same text as its designed caption and the original-error area
        /// stays empty, because there is no inner exception.
        /// </summary>
        public static void OpenForm(string sqlThatFailed)
        {         
            OpenForm(new SqlErrorException(SboTranslation.ErrorExecutingSql, sqlThatFailed));
        }

        /// <summary>
        /// Every call logs the whole exception as a warning before building a new form instance.
        /// </summary>
        public static void OpenForm(SqlErrorException exception)
        {
            Log.WriteDefaultLogEntry(exception.ToString(), LogEntryType.Warning);
            var form = new SqlErrorForm();
            // The value returned by Freeze is disposed at the end of the block, even if filling
            // the fields throws.
            using (form.Freeze())
            {
                //Setup the fields
                form.AddEnviromentInformationToTitle();
                // An empty message keeps the header caption from DesignForm.
                if (!string.IsNullOrEmpty(exception.Message))
                    form.StaticTexts[StaticText.Header].Caption = exception.Message;

                // Without an inner exception the original-error area stays empty.
                if (exception.InnerException != null)
                    form.UserDatasources[UserDatasource.OriginalError].ValueAsString = exception.InnerException.Message;

                form.UserDatasources[UserDatasource.SqlThatFailed].ValueAsString = exception.SqlThatFailed;
            }
        }
    }
}
