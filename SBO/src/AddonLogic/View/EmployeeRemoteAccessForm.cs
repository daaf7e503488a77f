/*
 * Dialog for editing an employee's remote-access user, password and role. OpenForm builds the
 * form, or reloads it from saved XML, through DesignForm. It then stores the employee id and the
 * parent form's unique id in hidden user datasources and fills the fields from
 * EmployeeRemoteAccessController. When OK is pressed in update mode, EventItem calls UpdateData.
 * UpdateData validates the input, saves it through the controller, closes the dialog and re-finds
 * the same employee on the parent form so the parent shows fresh data. The hidden datasources are
 * the only link between the open call and the later save.
 */
using SAPbobsCOM;
using SAPbouiCOM;
using SBO.AddonLogic.Control;
using SBO.AddonLogic.LRF;
using SBO.AddonLogic.Model;
using SBO.Logging;
using SBO.UI;
using SBO.UI.Events;
using SBO.UI.FormItems;
using Convert = System.Convert;

namespace SBO.AddonLogic.View
{
    public class EmployeeRemoteAccessForm : ModuleFormAdapter
    {
        #region Static Vars

        /// <summary>
        /// Form type string that EventItem matches against FormTypeEx; DesignForm also uses it to
        /// load or save the cached XML layout.
        /// </summary>
        public const string FormType = "BOY_SBO_RASF";

        #endregion

        #region FormDesigner

        #region Structs

        /// <summary>
        /// Item and datasource ids; they must stay unique within the form and match any XML layout
        /// saved earlier.
        /// </summary>
        private struct Combobox
        {
            public const string Role = "BOY_CB1";
        }

        private struct EditText
        {
            public const string User = "BOY_E1";
            public const string Password = "BOY_E2";
        }

        private struct StaticText
        {
            public const string User = "BOY_S1";
            public const string Password = "BOY_S2";
            public const string Role = "BOY_S3";
        }

        private struct Userdatasource
        {
            public const string User = "BOY_U1";
            public const string Password = "BOY_U2";
            public const string Role = "BOY_U3";
            /// <summary>
            /// Hidden values with no visible item: the employee id and the parent's unique id are
            /// set by OpenForm and read back in UpdateData.
            /// </summary>
            public const string EmployeeId = "BOY_U4";
            public const string ParentUniqueId = "BOY_U5";
        }

        #endregion

        /// <summary>
        /// Returns the form loaded from saved XML when there is one. Otherwise it builds a fixed
        /// 350 by 130 form, adds datasources and items, lays them out and saves the result to XML,
        /// so later calls take the early return.
        /// </summary>
        private static B1Form DesignForm()
        {
            var form = B1Form.GetFromXml(FormType);
            if (form != null)
                return form;

            form = new B1Form(SboTranslation.RemoteAccessSetup, FormType,
                BoFormBorderStyle.fbs_Fixed, 350, 130, true);

            //Datasources
            form.UserDatasources.Add(Userdatasource.EmployeeId, BoDataType.dt_LONG_NUMBER);
            // Length limits: the password holds up to 50 characters, while the user and parent id
            // hold up to 254.
            form.UserDatasources.Add(Userdatasource.Password, BoDataType.dt_SHORT_TEXT, 50);
            // Stored as a number because UpdateData casts it straight to
            // EmployeeRemoterAccessRole, and OpenForm writes the role back as an int.
            form.UserDatasources.Add(Userdatasource.Role, BoDataType.dt_SHORT_NUMBER);
            form.UserDatasources.Add(Userdatasource.User, BoDataType.dt_SHORT_TEXT, 254);
            form.UserDatasources.Add(Userdatasource.ParentUniqueId, BoDataType.dt_SHORT_TEXT, 254);


            //Items
            B1StaticText userStaticText = form.StaticTexts.Add(StaticText.User, SboTranslation.User, 100);
            B1StaticText passwordStaticText = form.StaticTexts.Add(StaticText.Password, SboTranslation.Password, 100);
            B1StaticText roleStaticText = form.StaticTexts.Add(StaticText.Role, SboTranslation.Role, 100);

            B1EditText userEditText = form.EditTexts.Add(EditText.User, SboTranslation.User, Userdatasource.User, 200);
            B1EditText passwordEditText = form.EditTexts.Add(EditText.Password, SboTranslation.Password,
                Userdatasource.Password, 200);
            // Masks input; the field shows either what the user types or the UnchangedPassword
            // marker set by OpenForm.
            passwordEditText.IsPassword = true;

            B1ComboBox roleComboBox = form.ComboBoxes.Add(Combobox.Role, true, Userdatasource.Role, 200);

            //Placement
            userStaticText.Move(5, 5);

            form.PlaceItems(2, true, userStaticText, userEditText, passwordStaticText, passwordEditText,
                roleStaticText, roleComboBox);

            form.SetTabOrder(userEditText, passwordEditText, roleComboBox);
            form.AddSupportForHebrewLanguage();

            // Must come after every item is added, because later opens take the XML copy as it is
            // and skip all the code above.
            form.SaveToXML();
            return form;
        }

        #endregion

        #region Constructor

        public EmployeeRemoteAccessForm(AddonData addonData) : base(addonData)
        {
        }

        #endregion

        #region GUI Event

        /// <summary>
        /// Runs the base handling first, then acts only on this form type.
        /// </summary>
        public override void EventItem(B1ItemEvent pVal, B1Form eventForm)
        {
            base.EventItem(pVal, eventForm);

            //Check if we are in the Employee remote setup window
            if (pVal.FormTypeEx == FormType)
            {
                //OK button pressed
                if (pVal.IsItemPressed("1", BoFormMode.fm_UPDATE_MODE, EventState.BeforeAction))
                {
                    UpdateData(eventForm, pVal);
                }
            }
        }

        /// <summary>
        /// Reads the fields into an EmployeeRemoteAccess model and rejects an empty user or
        /// password with a status bar error and focus on that field. It then saves through the
        /// controller, closes the dialog and refreshes the parent. BubbleEvent is cleared on every
        /// path, so the default OK handling never runs after this method.
        /// </summary>
        private static void UpdateData(B1Form eventForm, B1ItemEvent pVal)
        {
            var employeeId = eventForm.UserDatasources[Userdatasource.EmployeeId].ValueAsInteger;
            var model = new EmployeeRemoteAccess(
                eventForm.UserDatasources[Userdatasource.User].ValueAsString,
                eventForm.UserDatasources[Userdatasource.Password].ValueAsString,
                (EmployeeRemoterAccessRole) eventForm.UserDatasources[Userdatasource.Role].ValueAsInteger);

            // An empty user cancels the press and leaves the dialog open, with focus on the user
            // field.
            if (string.IsNullOrEmpty(model.User))
            {
                Notification.StatusbarError(SboTranslation.UserCantBeEmpty);
                eventForm.EditTexts[EditText.User].Focus();
                pVal.BubbleEvent = false;
                return;
            }

            // If the user leaves the password untouched, it still holds the UnchangedPassword
            // marker from OpenForm and passes this check; what a save does with that marker is
            // decided in UpdateEmployeeData.
            if (string.IsNullOrEmpty(model.Pass))
            {
                Notification.StatusbarError(SboTranslation.PasswordCantBeEmpty);
                eventForm.EditTexts[EditText.Password].Focus();
                pVal.BubbleEvent = false;
                return;
            }

            try
            {
                // If this throws, the catch below runs, so the dialog stays open and the parent is
                // not refreshed.
                EmployeeRemoteAccessController.UpdateEmployeeData(employeeId, model);

                //Lets go back
                pVal.BubbleEvent = false;
                // Read before Close, because the value lives in this form's datasources.
                var parentFormUniqueId = eventForm.UserDatasources[Userdatasource.ParentUniqueId].ValueAsString;
                eventForm.Close();

                B1Form parentForm;
                // The parent may have been closed in the meantime; in that case only the success
                // message is shown.
                if (B1Form.IsFormOpen(parentFormUniqueId, false, out parentForm))
                {
                    // Reloads the parent by finding the same employee: find mode, employee id into
                    // item 33, then press button 1 (Find in find mode). Freeze hides the intermediate redraws.
                    parentForm.Freeze();
                    parentForm.SwitchToFind();
                    parentForm.EditTexts["33"].ValueAsInteger = employeeId;
                    parentForm.Buttons["1"].Click();
                    parentForm.UnFreeze();
                }

                Notification.StatusbarSuccess(SboTranslation.RemoteAccessSaved);
            }
            catch (System.Exception ex)
            {
                // A failed save cancels the press, so the dialog stays open with what the user
                // entered; the full exception is logged and only its message reaches the status
                // bar.
                pVal.BubbleEvent = false;
                Log.WriteDefaultLogEntry(ex.ToString(), LogEntryType.Error);
                Notification.StatusbarError(ex.Message);
            }
        }

        #endregion

        #region Open Form

        /// <summary>
        /// Opens the dialog for one employee and fills it with that employee's saved remote-access
        /// data; parentUniqueId names the form that UpdateData re-finds after a save.
        /// </summary>
        public static void OpenForm(int employeeId, string parentUniqueId)
        {
            // May return a form loaded from XML, so its datasources are set explicitly below
            // instead of being relied on from design time.
            var form = DesignForm();

            // The finally block unfreezes the form even if loading the employee data throws.
            try
            {
                //Load
                form.Freeze();

                //Make it beautiful
                form.Centrer();
                form.AddEnviromentInformationToTitle();

                //Setup basic data
                form.UserDatasources[Userdatasource.EmployeeId].ValueAsInteger = employeeId;
                form.UserDatasources[Userdatasource.ParentUniqueId].ValueAsString = parentUniqueId;

                form.ComboBoxes[Combobox.Role].SetValidValues(
                    EmployeeRemoteAccessController.GetRolesAsValidValues());

                //Load existing data
                var employeeData = EmployeeRemoteAccessController.GetEmployeeData(employeeId);
                form.UserDatasources[Userdatasource.User].ValueAsString = employeeData.User;

                // The stored password is never put on the form; when one exists, only the
                // UnchangedPassword marker goes in, and an empty stored password leaves the field
                // blank.
                if (!string.IsNullOrEmpty(employeeData.Pass))
                {
                    form.UserDatasources[Userdatasource.Password].ValueAsString = EmployeeRemoteAccessController.UnchangedPassword;
                }

                // Role enum to int, to match the short-number datasource that the combo box reads.
                form.UserDatasources[Userdatasource.Role].ValueAsInteger = Convert.ToInt32(employeeData.Role);
            }
            finally
            {
                form.UnFreeze();
            }
        }

        #endregion
    }
}
