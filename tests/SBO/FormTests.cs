/*
 * Exercises B1Form's public features against the Application held by Connection. It covers items
 * bound to user data sources, finding and closing open forms, properties and modes, placement,
 * mass visibility and tab order, the XML layout cache and the loading label. It also covers
 * universal link buttons, Hebrew mirroring, widgets and sidebars, and auto numbering. Input and
 * events come through App's UserTypes, RaiseFormDataEvent and UserOpensSystemForm, and layouts are
 * compared as Describe strings.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SAPbouiCOM;
using SBO.AddonLogic;
using SBO.AddonLogic.View;
using SBO.UI;
using Xunit;

#pragma warning disable 612, 618

namespace Tests.SBO
{
    /// <summary>
    /// The form features, each through B1Form's public members on the UI stand-in.
    /// </summary>
    public class FormTests : FormTestBase
    {
        public FormTests(FormFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// This is the static Application, so changes such as Language or added event handlers are
        /// undone in finally blocks below.
        /// </summary>
        private static Application App { get { return Connection.SboApplication; } }

        [Fact]
        public void CreatesFormsWithItemsBoundToUserDataSources()
        {
            // autoButtons adds the OK and Cancel buttons with uids 1 and 2, which are checked
            // below.
            B1Form form = NewForm("BOY_FT1", true);
            form.UserDatasources.Add("UD_NAME", BoDataType.dt_SHORT_TEXT, 50);
            form.UserDatasources.Add("UD_NUM", BoDataType.dt_LONG_NUMBER);
            form.UserDatasources.Add("UD_ROLE", BoDataType.dt_SHORT_TEXT, 10);
            form.StaticTexts.Add("L_NAME", "Name", 80);
            var name = form.EditTexts.Add("E_NAME", "Name", "UD_NAME", 120);
            var number = form.EditTexts.Add("E_NUM", "Number", "UD_NUM");
            // Bound to UD_NAME like E_NAME, so both items show the same value.
            var note = form.EditTexts.AddTextArea("E_NOTE", "Note", "UD_NAME", 120, 40, true);
            form.ComboBoxes.Add("C_ROLE", true, "UD_ROLE", 100).SetValidValues(new Dictionary<string, string> { { "A", "Admin" }, { "U", "User" } });
            form.Buttons.Add("B_GO", "Go");
            form.PictureBoxes.Add("P_1", "logo.bmp", 16, 16);
            form.LinkedButtons.Add("LB_1", "E_NUM", (BoLinkedObject)2);
            var table = form.DataTables.Add("DT1");
            table.Columns.Add("C1", BoFieldsType.ft_AlphaNumeric, 20);
            form.Grids.Add("G_1", table, 200, 60, BoMatrixSelect.ms_Single);

            name.Value = "Alice";
            number.ValueAsInteger = 42;
            // Selects U in the combo box as the user would; the bound UD_ROLE then holds it.
            Assert.True(App.UserTypes(form.UniqueID, "C_ROLE", "U"));

            Assert.Equal("Alice", form.UserDatasources["UD_NAME"].ValueAsString);
            Assert.Equal("Alice", note.Value);
            Assert.Equal(42, form.UserDatasources["UD_NUM"].ValueAsInteger);
            Assert.Equal("U", form.UserDatasources["UD_ROLE"].ValueAsString);
            Assert.Equal(new[] { "OK", "Cancel" }, new[] { form.Buttons["1"].Caption, form.Buttons["2"].Caption });
            Assert.Equal("DT1", form.Grids["G_1"].InnerGrid.DataTable.UniqueID);
            // The nine items added here, the two automatic buttons and the form's BOY_00_BDN
            // loading label make 12.
            Assert.Equal(12, form.Items.Count);
        }

        [Fact]
        public void FindsIteratesAndClosesOpenForms()
        {
            B1Form a1 = new B1Form("A1", "BOY_FT2", BoFormBorderStyle.fbs_Sizable, 300, 200, false);
            B1Form a2 = new B1Form("A2", "BOY_FT2", BoFormBorderStyle.fbs_Sizable, 300, 200, false);
            // A form of another type, created after a2; ActiveForm is still expected to be a2.
            new B1Form("FT_OTHER", "Other", "BOY_FT2B", BoFormBorderStyle.fbs_Sizable, -1, -1);

            Assert.Equal(a2.UniqueID, B1Form.ActiveForm.UniqueID);
            // Forms of one type are listed in the order they were created.
            Assert.Equal(new[] { "A1", "A2" }, B1Form.GetFormsOfType("BOY_FT2").Select(x => x.Title));
            Assert.Equal("A1", B1Form.GetFirstFormOfType("BOY_FT2").Title);
            Assert.True(B1Form.IsAnyFormOfTypeOpen("BOY_FT2B"));
            Assert.Equal(B1Form.GetOpenFormsUIDs(), B1Form.GetOpenForms().Select(x => x.UniqueID));
            B1Form found;
            // Passing true also selects the form that was found, as a1.Selected shows.
            Assert.True(B1Form.IsFormOpen(a1.UniqueID, true, out found));
            Assert.True(a1.Selected);
            Assert.Equal("A1", found.Title);
            Assert.True(B1Form.IsFormType(a1, "BOY_FT2"));
            Assert.False(B1Form.IsFormType(a1.InnerForm, "BOY_FT2B"));
            Assert.True(B1Form.IsSystemForm("139", null));
            Assert.False(B1Form.IsSystemForm("12345", a1));
            // FT_OTHER is already taken by the open form, so the generated uid here is FT_OTHER0.
            Assert.Equal("FT_OTHER0", B1Form.GenerateUniqueFormUid("FT_OTHER"));
            Assert.Equal("A2", B1Form.GetForm(a2.UniqueID).Title);

            B1Form.CloseFormsOfType("BOY_FT2");
            Assert.False(B1Form.IsAnyFormOfTypeOpen("BOY_FT2"));
            // Closed forms are gone: GetForm throws FormNotFoundException rather than returning
            // null.
            Assert.Throws<FormNotFoundException>(() => B1Form.GetForm(a1.UniqueID));

            SqlErrorForm.OpenForm("select 1");
            B1Form sql = B1Form.GetFirstFormOfType(SqlErrorForm.FormType);
            Assert.Equal(sql.UniqueID, B1Form.GetFormInstance<SqlErrorForm>(sql.UniqueID).UniqueID);
        }

        [Fact]
        public void SetsPropertiesAndModes()
        {
            B1Form form = NewForm("BOY_FT3", false, "BOY_FT3OBJ");
            form.Title = "Props";
            form.Width = 500;
            form.Height = 338;
            // Centres the form horizontally and lifts it 70 above the vertical centre. On a
            // 1024x768 desktop, left is 512 - 250 = 262 and top is 384 - 169 - 70 = 145.
            form.Centrer();
            Assert.Equal(App.Desktop.Width / 2 - 250, form.Left);
            Assert.Equal(App.Desktop.Height / 2 - 169 - 70, form.Top);
            Assert.True(form.AutoManaged);

            form.SwitchToAdd();
            Assert.Equal(BoFormMode.fm_ADD_MODE, form.Mode);
            form.FormSettings(true, "M1", true);
            Assert.Equal("M1", form.InnerForm.Settings.MatrixUID);
            Assert.Contains("title=\"Props\"", form.GetAsXml());

            // The next DocNum serial starts at 1 and grows by one after each form-data add event.
            Assert.Equal(1, form.GetNextSerialNumber("DocNum", "BOY_FT3OBJ"));
            App.RaiseFormDataEvent(form.UniqueID, BoEventTypes.et_FORM_DATA_ADD, "1");
            Assert.Equal(2, form.GetNextSerialNumber("DocNum", "BOY_FT3OBJ"));

            form.Resize(600, 400);
            Assert.Equal(600, form.Width);
            // Closing inside the Freeze scope must not make the end of the scope throw; the form
            // is closed afterwards.
            using (form.Freeze())
            {
                form.Close();
            }
            Assert.False(B1Form.IsFormOpen(form.UniqueID, false));
        }

        [Fact]
        public void PlacesLabelsAndFieldsInTwoLinkedColumns()
        {
            B1Form form = NewForm("BOY_FT4");
            form.StaticTexts.Add("L_1", "One", 80).InnerItem.FromPane = 2;
            form.EditTexts.Add("E_1", "One");
            form.StaticTexts.Add("L_2", "Two", 80);
            form.EditTexts.Add("E_2", "Two", null, 50);

            // Default spacing with label-field pairs linked: E_1 and E_2 sit at 5 + 80 + 15 = 100,
            // and row two starts at top 20.
            form.PlaceItems(2, true, "L_1", "E_1", "L_2", "E_2");

            Assert.Equal(new[] { 5, 5, 100, 5, 5, 20, 100, 20 }, new[] { "L_1", "E_1", "L_2", "E_2" }.SelectMany(x => new[] { form.Items[x].Left, form.Items[x].Top }));
            Assert.Equal("E_1", form.Items["L_1"].InnerItem.LinkTo);
            Assert.Equal("E_2", form.Items["L_2"].InnerItem.LinkTo);
            // E_1 takes its label's pane, 2, when the two are placed as a pair.
            Assert.Equal(2, form.Items["E_1"].InnerItem.FromPane);
        }

        [Fact]
        public void MassChangesVisibilityEnabledStatusAndTabOrder()
        {
            B1Form form = NewForm("BOY_FT5");
            form.EditTexts.Add("E_1", "");
            form.Buttons.Add("B_1", "Go");
            form.ComboBoxes.Add("C_1", false, null, 50);
            form.EditTexts.AddTextArea("E_2", "", null, 50, 30);

            form.MassHide("E_1", "B_1");
            form.MassDisable("C_1");
            // Only visibility changed for E_1 and B_1; the disabled C_1 stays visible.
            Assert.Equal(new[] { false, false, true }, new[] { "E_1", "B_1", "C_1" }.Select(x => form.Items[x].Visible));
            Assert.False(form.Items["C_1"].Enabled);
            form.MassShow("E_1");
            form.MassEnable("C_1");
            Assert.True(form.Items["E_1"].Visible && form.Items["C_1"].Enabled);

            // The button B_1 gets no number, so E_1, C_1 and E_2 take 5, 6 and 7 without a gap.
            form.SetTabOrder(5, "E_1", "B_1", "C_1", "E_2");
            Assert.Equal(new[] { 5, 6, 7 }, new[] { form.EditTexts["E_1"].TabOrder, form.ComboBoxes["C_1"].TabOrder, form.EditTexts["E_2"].TabOrder });
            // The overload without a start number counts from 0 in the given order.
            form.SetTabOrder(form.Items["E_2"], form.Items["E_1"]);
            Assert.Equal(new[] { 0, 1 }, new[] { form.EditTexts["E_2"].TabOrder, form.EditTexts["E_1"].TabOrder });
        }

        [Fact]
        public void SavesTheLayoutAndLoadsItBackFromTheUserCache()
        {
            B1Form form = NewForm("BOY_FT6", true);
            form.UserDatasources.Add("UD_1", BoDataType.dt_SHORT_TEXT, 20);
            form.StaticTexts.Add("L_1", "Name", 80);
            form.EditTexts.Add("E_1", "Name", "UD_1");
            form.PlaceItems(2, true, "L_1", "E_1");
            // SaveToXML writes into the user cache folder, under the form type and the language
            // identifier, as checked below.
            form.SaveToXML();
            string layout = Describe(form), uid = form.UniqueID;
            form.Close();

            Assert.True(File.Exists(Path.Combine(Fixture.CacheFolder, "BOY_FT6_" + Addon.LanguageIdentifier + ".xml")));
            B1Form loaded = B1Form.GetFromXml("BOY_FT6");
            Assert.Equal(layout, Describe(loaded));
            // The loaded layout keeps the BOY_00_BDN label but hides it, and the form gets a fresh
            // uid.
            Assert.False(loaded.Items["BOY_00_BDN"].Visible);
            Assert.NotEqual(uid, loaded.UniqueID);

            string path = Path.Combine(Fixture.Root, "own.xml");
            // A round trip through an explicit path gives the same Describe text.
            loaded.SaveToXML(path);
            Assert.Equal(layout, Describe(B1Form.GetFromXmlUsingPath(path)));
        }

        [Fact]
        public void ShowsTheLoadingLabelUntilTheDesignEnds()
        {
            B1Form form = NewForm("BOY_FT7");
            var label = form.StaticTexts["BOY_00_BDN"];
            Assert.True(form.CurrentlyInDesignNotificationMode);
            Assert.True(label.Visible);
            // The label is centred in the client area while the form is in design-notification
            // mode.
            Assert.Equal(form.ClientWidth / 2 - label.Width / 2, label.Left);
            Assert.Equal(form.ClientHeight / 2 - label.Height / 2, label.Top);

            form.EndDesignNotification();
            // A second call does no harm; afterwards the mode has ended and the label is hidden.
            form.EndDesignNotification();
            Assert.False(form.CurrentlyInDesignNotificationMode);
            Assert.False(form.StaticTexts["BOY_00_BDN"].Visible);
        }

        [Fact]
        public void OpensAnObjectThroughTheUniversalLinkButton()
        {
            B1Form form = NewForm("BOY_FT8");
            // Activating before AddUniversalLinkButton has run throws.
            Assert.ThrowsAny<System.Exception>(() => form.ActivateUniversalLinkButton("17", "1"));
            form.AddUniversalLinkButton();
            // Adding twice still creates only one user data source.
            form.AddUniversalLinkButton();
            Assert.Equal(1, form.UserDatasources.Count);

            App.OpenedLinks.Clear();
            // The key becomes a BoLinkedObject and the number becomes text, as the opened link
            // shows. An unknown key such as 9999 throws a plain Exception.
            form.ActivateUniversalLinkButton("17", 4711);
            Assert.Equal(new KeyValuePair<BoLinkedObject, string>((BoLinkedObject)17, "4711"), App.OpenedLinks.Last());
            Assert.Throws<System.Exception>(() => form.ActivateUniversalLinkButton("9999", "1"));
        }

        [Fact]
        public void MirrorsItemsForHebrewAndAddsTheEnvironmentToTheTitle()
        {
            B1Form form = NewForm("BOY_FT9");
            form.AddEnviromentInformationToTitle();
            // The version 1.2.3 comes from the fixture's AddonData.
            Assert.StartsWith("BOY_FT9 (v.1.2.3", form.Title);
            var item = form.StaticTexts.Add("L_1", "", 100);
            item.Move(10, 10);
            form.AddSupportForHebrewLanguage();
            // In English the item does not move.
            Assert.Equal(10, item.Left);
            try
            {
                // The language is switched and the add-on restarted before mirroring again. The
                // finally block restores both, so later tests run in English.
                App.Language = BoLanguages.ln_Hebrew;
                Addon.Start("form tests", Addon.AddonData);
                form.AddSupportForHebrewLanguage();
                // The mirrored left is ClientWidth - Left - Width: with left 10 and width 100,
                // that is ClientWidth - 110.
                Assert.Equal(form.ClientWidth - 110, item.Left);
            }
            finally
            {
                App.Language = BoLanguages.ln_English;
                Addon.Start("form tests", Addon.AddonData);
            }
        }

        [Fact]
        public void FindsWidgetFormsAndSidebars()
        {
            B1Form plain = NewForm("BOY_FT10");
            B1Form widget = NewForm("BOY_FT10W");
            // An item with this uid is the only difference that makes the second form a widget
            // form.
            widget.StaticTexts.Add("PWC_SYS_ABOUT_ITM", "", 10);
            var menus = new List<string>();
            // Records every menu event so the test can see which menu GetSidebar fires; bubble
            // stays true.
            _IApplicationEvents_MenuEventEventHandler handler = (ref MenuEvent e, out bool bubble) => { bubble = true; menus.Add(e.MenuUID); };
            App.MenuEvent += handler;
            try
            {
                Assert.False(plain.IsWidgetForm);
                Assert.True(widget.IsWidgetForm);
                plain.Visible = true;
                var sidebar = plain.GetSidebar();
                Assert.Contains("6913", menus);
                // The sidebar's type is the parent's type with a leading minus, and a second
                // GetSidebar returns the same form.
                Assert.Equal("-BOY_FT10", sidebar.TypeEx);
                Assert.Equal(sidebar.UniqueID, plain.GetSidebar().UniqueID);
                Assert.Equal(plain.UniqueID, B1Form.GetParentFormToSidebar(sidebar.UniqueID).UniqueID);
                Assert.Null(B1Form.GetParentFormToSidebar("FT_NONE"));
            }
            finally
            {
                // App is shared, so the handler is removed even when an assertion fails.
                App.MenuEvent -= handler;
            }
        }

        [Fact]
        public void PutsTheNextNumberIntoTheBrowseByField()
        {
            B1Form form = NewForm("BOY_FT11", false, "BOY_FT11OBJ");
            // Each precondition has its own exception: no BrowseBy item here, not in add mode
            // next, and a system form last.
            Assert.Throws<SetNextAutoNumberNoBrowseByException>(() => form.SetNextAutoNumber());
            form.InnerForm.DataSources.DBDataSources.Add("ORDR");
            form.EditTexts.Add("E_DOC", "DocNum").InnerEditText.DataBind.SetBound(true, "ORDR", "DocNum");
            form.EditTexts.Add("E_CARD", "Card");
            form.BrowseBy = "E_DOC";
            Assert.Throws<SetNextAutoNumberNotInAddModeException>(() => form.SetNextAutoNumber());

            form.SwitchToAdd();
            // In add mode the number goes into the BrowseBy field and focus moves to the item
            // named.
            form.SetNextAutoNumber("E_CARD");
            Assert.Equal("1", form.EditTexts["E_DOC"].Value);
            Assert.Equal("E_CARD", form.ActiveItem);
            // After an add event, the next number is 2.
            App.RaiseFormDataEvent(form.UniqueID, BoEventTypes.et_FORM_DATA_ADD, "1");
            form.SetNextAutoNumber();
            Assert.Equal("2", form.EditTexts["E_DOC"].Value);

            Form system = App.UserOpensSystemForm("139");
            Assert.Throws<SetNextAutoNumberSystemFormException>(() => B1Form.GetForm(system.UniqueID).SetNextAutoNumber());
        }

        /// <summary>
        /// Builds one line per form: type, title and size, then each item's uid, position, size and
        /// LinkTo in index order. Two layouts can then be compared as plain strings.
        /// </summary>
        internal static string Describe(B1Form form)
        {
            return form.TypeEx + " " + form.Title + " " + form.Width + "x" + form.Height + ": " + string.Join(", ", Enumerable.Range(0, form.Items.Count)
                .Select(i => form.Items[i]).Select(x => string.Format("{0} {1},{2} {3}x{4} {5}", x.UniqueID, x.Left, x.Top, x.Width, x.Height, x.InnerItem.LinkTo)));
        }
    }
}
