/*
 * Shows a small help popup without a title bar next to a parent form, with a header, read-only
 * help text, an optional picture, an optional position indicator and buttons. The constructor
 * calls DesignForm to build the items. Then, inside a Freeze block, it moves and sizes the form
 * from its arguments and lays out the text, picture and buttons to fit the given height. EventItem
 * handles the More Information and Full Help buttons, using the parent form uid and link stored at
 * construction.
 */
using SBO.AddonLogic.LRF;
using SBO.Businesslogic;
using SBO.UI;
using SBO.UI.Events;

namespace SBO.AddonLogic.View
{
    [B1Form(FormType, B1EventTypes.ItemPressed)]
    public class HelpButtonForm : ModuleFormAdapterEx
    {
        public const string FormType = "BOY_B1UP_HELP";

        /// <summary>
        /// Uid of the form the help was opened for; Full Help checks that this form is still open
        /// before acting.
        /// </summary>
        private readonly string _parentFormUid;
        /// <summary>
        /// Passed to ExternalLauncher.Run when More Information is pressed; when it is null or
        /// empty the constructor hides that button.
        /// </summary>
        private readonly string _moreInformation;

        #region Form Id's
        /// <summary>
        /// All the buttons and their id
        /// </summary>
        private struct Button
        {
            public const string MoreInformation = "BOY_4";
            public const string FullHelp = "BOY_7";
        }


        private struct PictureBox
        {
            public const string Image = "BOY_6";
        }

        /// <summary>
        /// All the static texts and their id
        /// </summary>
        private struct StaticText
        {
            public const string Header = "BOY_1";
        }

        /// <summary>
        /// All the text field and their id
        /// </summary>
        private struct TextFields
        {
            public const string Text = "BOY_2";
        }

        /// <summary>
        /// All the Userdatasources and their id
        /// </summary>
        private struct UserdataSource
        {
            public const string Text = "BOY_3";
        }

        #endregion

        public HelpButtonForm(
            string parentFormUid,
            string header,
            string text,
            string moreInformation,
            string imagePath,
            int top,
            int left,
            int height,
            int indicatorTop
            ) : base(SboTranslation.HelpSystem, SAPbouiCOM.BoFormBorderStyle.fbs_FixedNoTitle, 280, 10)
        {
            _parentFormUid = parentFormUid;
            _moreInformation = moreInformation;

            // The warning goes to the status bar before the form is built, so it is visible while
            // DesignForm and the layout run.
            Notification.StatusbarWarning(SboTranslation.LoadingHelp);
            DesignForm();

            using (Freeze())
            {
                Top = top;
                Left = left;
                Height = height;

                StaticTexts[StaticText.Header].ItemValue = header;
                UserDatasources[UserdataSource.Text].ValueAsString = text;

                if (string.IsNullOrEmpty(moreInformation))
                {
                    Buttons[Button.MoreInformation].Visible = false;
                }

                // The text area gets the form height minus 85, leaving room for the header and the
                // bottom buttons; for a height of 400 this is 315.
                int maxTextHeight = height - 85;

                var textField = EditTexts[TextFields.Text];
                var pictureBox = PictureBoxes[PictureBox.Image];

                // The indicator is shown only if help_indicator.bmp exists in the add-on resource
                // folder, and then it is placed at indicatorTop; otherwise it stays hidden as
                // designed.
                string indicatorPath = System.IO.Path.Combine(Addon.AddonData.GetAddonResourceFolder(), "help_indicator.bmp");
                if (System.IO.File.Exists(indicatorPath))
                {
                    var indicator = PictureBoxes["X"];
                    indicator.Picture = indicatorPath;
                    indicator.Visible = true;
                    indicator.Top = indicatorTop;
                }


                // Without an image the picture box is hidden and the text takes the whole
                // available height, 315 in the example above.
                if (string.IsNullOrEmpty(imagePath))
                {
                    pictureBox.Visible = false;
                    textField.Height = maxTextHeight;
                }
                else
                {
                    try
                    {
                        string path = System.IO.Path.Combine(Addon.AddonData.GetAddonResourceFolder(), imagePath);
                        if(System.IO.File.Exists(path))
                        {
                            // With an existing picture file the text shrinks by the picture box
                            // height and the picture sits 1 below it; with the designed height of
                            // 150 and a form height of 400 the text becomes 165 high. If the file
                            // is absent, neither the text height nor the picture box is changed.
                            textField.Height = maxTextHeight - pictureBox.Height;
                            pictureBox.PlaceBelow(textField, 1);
                            pictureBox.Picture = path;
                        }
                    }
                    catch (System.Exception)
                    {
                        pictureBox.Visible = false;
                        textField.Height = maxTextHeight;
                    }
                    
                }

                // Button "1" is the OK button added in DesignForm; for a height of 400 it moves to
                // left 5, top 340.
                Buttons["1"].Move(5, height - 60);

                //Set the more information button at the bottom right
                var moreInfo = Buttons[Button.MoreInformation];
                // The top uses the client height but the left uses the full form width, leaving 5
                // below and 20 to the right of the button.
                moreInfo.Top = InnerForm.ClientHeight - 5 - moreInfo.Height;
                moreInfo.Left = InnerForm.Width - moreInfo.Width - 20;
            }
        }

        private void DesignForm()
        {
            if (LoadedFromXml())
                return;

            // The help text lives in a long-text user data source of up to 6400 characters, and
            // the disabled text area is bound to it.
            UserDatasources.Add(UserdataSource.Text, SAPbouiCOM.BoDataType.dt_LONG_TEXT, 6400);

            var lblHeader = StaticTexts.Add(StaticText.Header, string.Empty, 205);
            lblHeader.TextStyle = SAPbouiCOM.BoTextStyle.bts_Bold;

            var txtHelp = EditTexts.AddTextArea(TextFields.Text, string.Empty, UserdataSource.Text, 255, 280, true);
            txtHelp.Enabled = false;

            Buttons.Add(Button.MoreInformation, SboTranslation.MoreInformation, 100);

            var btnFullHelp = Buttons.Add(Button.FullHelp, "Full Help", 50, 14);

            PictureBoxes.Add(PictureBox.Image, string.Empty, 255, 150);
            // The indicator picture box uses the literal id "X", which the constructor reads back;
            // it starts hidden.
            var indicator = PictureBoxes.Add("X", string.Empty, 5, 9);
            indicator.Visible = false;

            lblHeader.Move(5, 5);
            txtHelp.PlaceBelow(lblHeader);

            btnFullHelp.PlaceRightTo(lblHeader, 0);
            // The OK button keeps id "1", which the constructor uses to move it.
            Buttons.Add("1", SboTranslation.Ok);


            SaveToXML();
        }

        public override void EventItem(B1ItemEvent pVal)
        {
            // The base handler runs first; the rest applies only to events of this form type.
            base.EventItem(pVal);

            if (pVal.FormTypeEx != FormType)
                return;

            if (pVal.IsItemPressed(Button.MoreInformation))
            {
                // BubbleEvent is set to false for both buttons, which stops any further handling
                // of the press.
                ExternalLauncher.Run(_moreInformation);
                pVal.BubbleEvent = false;
            }else if (pVal.IsItemPressed(Button.FullHelp))
            {
                pVal.BubbleEvent = false;
                // Only when the parent form is reported open does this form close and then
                // activate menu item "275"; otherwise a status bar warning is shown and this form
                // stays open.
                if (B1Form.IsFormOpen(_parentFormUid, true))
                {
                    Close();
                    B1MenuItem.ActivateMenuItem("275");
                }
                else
                {
                    Notification.StatusbarWarning("Parent window was closed - can't show full help");
                }
            }
        }
    }
}
