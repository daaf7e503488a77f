/*
 * Pins down with concrete numbers the rules B1Form's features rest on: how PlaceItems and its
 * height-aware variant derive positions and label links, which items the XML cache keeps, and when
 * a cache file is refused, ignored or deleted. It also covers how per-mode settings follow mode
 * switches and which exceptions unknown items raise. Each test uses its own form type, so cache
 * files of different tests never share a name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SAPbouiCOM;
using SBO.AddonLogic;
using SBO.AddonLogic.LRF;
using SBO.UI;
using SBO.UI.FormItems;
using Xunit;

namespace Tests.SBO
{
    /// <summary>
    /// The rules the form features rest on: placement arithmetic, the XML cache, mode switches and unknown items.
    /// </summary>
    public class FormRuleTests : FormTestBase
    {
        public FormRuleTests(FormFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Adds one 50-wide static text per height, named L_0, L_1 and so on by position, and
        /// returns them in that order.
        /// </summary>
        private static B1Item[] AddLabels(B1Form form, params int[] heights)
        {
            return heights.Select((h, i) =>
            {
                B1Item item = form.StaticTexts.Add("L_" + i, "", 50);
                item.Height = h;
                return item;
            }).ToArray();
        }

        private string CacheFile(string formType)
        {
            return Path.Combine(Fixture.CacheFolder, formType + "_" + Addon.LanguageIdentifier + ".xml");
        }

        [Fact]
        public void PlaceItemsBuildsRowsFromTheFirstItemWithDefaultSpacing()
        {
            B1Form form = NewForm("BOY_FR1");
            B1Item[] items = AddLabels(form, 14, 14, 14, 14);
            // Items[0] is an item the form holds before the labels are added, and the assertions
            // show that PlaceItems starts its rows from it.
            B1Item first = form.Items[0];

            form.PlaceItems(2);

            // Default gaps are 15 across and 1 down. items[0] goes to the right of first, and
            // items[1] opens row two below first.
            Assert.Equal(new[] { first.Left + first.Width + 15, first.Top }, new[] { items[0].Left, items[0].Top });
            Assert.Equal(new[] { first.Left, first.Top + first.Height + 1 }, new[] { items[1].Left, items[1].Top });
            // A column's left comes from the item to its left, not from a fixed grid: 50
            // (items[1].Width) + 15 past first.Left. It matches row one only if first is 50 wide.
            Assert.Equal(new[] { first.Left + 50 + 15, items[1].Top }, new[] { items[2].Left, items[2].Top });
            Assert.Equal(first.Top + first.Height + 1 + 14 + 1, items[3].Top);
        }

        [Fact]
        public void PlaceItemsUsesTheGivenSpacingAndLinksOnlyLabelFieldPairs()
        {
            B1Form form = NewForm("BOY_FR2");
            B1Item[] items = AddLabels(form, 14, 14, 14, 14, 14);

            form.PlaceItems(4, true, 10, 4, items);

            // Gaps are 10 across and 4 down, with 50-wide labels starting from L_0 at (5,5). Lefts
            // step 5, 65, 125, 185, and the fifth item wraps to top 5 + 14 + 4 = 23.
            Assert.Equal(new[] { 5, 65, 125, 185, 5 }, items.Select(x => x.Left));
            Assert.Equal(new[] { 5, 5, 5, 5, 23 }, items.Select(x => x.Top));
            // Only the first and third columns link to their right neighbour. L_4 has no neighbour
            // and stays unlinked.
            Assert.Equal(new[] { "L_1", "", "L_3", "", "" }, items.Select(x => x.InnerItem.LinkTo));
        }

        [Fact]
        public void PlacingByHeightStartsEachRowBelowTheTallestItemSoFar()
        {
            B1Form form = NewForm("BOY_FR3");
            B1Item[] items = AddLabels(form, 14, 40, 14, 14);
            items[0].Move(20, 30);

            form.PlaceItemsTakingItemHeightIntoAccount(2, false, items);
            // Row one is 14 and 40 high, so row two opens below the taller item: 30 + 40 + 1 = 71.
            Assert.Equal(new[] { 20, 71 }, new[] { items[2].Left, items[2].Top });
            Assert.Equal(new[] { 85, 71 }, new[] { items[3].Left, items[3].Top });

            form.PlaceItemsTakingItemHeightIntoAccount(2, false, 0, 5, "L_0", "L_1", "L_2");
            // Gaps are 0 and 5, starting from L_0 at (20,30): L_1 lands at 20 + 50 + 0 = 70 and
            // L_2 at 30 + 40 + 5 = 75.
            Assert.Equal(new[] { 70, 30, 75 }, new[] { items[1].Left, items[1].Top, items[2].Top });
        }

        [Fact]
        public void TheCacheDropsDynamicItemsAndKeepsTheOthers()
        {
            B1Form form = NewForm("BOY_FR4");
            // Uids fall on both sides of the cache's drop rule. Only the last three come back,
            // after the form's own BOY_00_BDN.
            string[] uids = { "BOY_99_1", "BOY_99_10E", "boyx_Tmp", "BOY_99_11", "BOY_9_1", "X_BOYX_1" };
            foreach (string uid in uids)
            {
                form.StaticTexts.Add(uid, uid, 50);
            }
            form.SaveToXML();

            B1Form loaded = B1Form.GetFromXml("BOY_FR4");
            Assert.Equal(new[] { "BOY_00_BDN", "BOY_99_11", "BOY_9_1", "X_BOYX_1" }, Enumerable.Range(0, loaded.Items.Count).Select(i => loaded.Items[i].UniqueID));
        }

        [Fact]
        public void TheCacheFallsBackToNullAndDeletesACorruptFile()
        {
            // The missing, truncated and XML-mode cases all give null, and the truncated file is
            // also deleted.
            Assert.Null(B1Form.GetFromXml("BOY_FR_NONE"));
            File.WriteAllText(CacheFile("BOY_FR5"), "<Application><forms");
            Assert.Null(B1Form.GetFromXml("BOY_FR5"));
            Assert.False(File.Exists(CacheFile("BOY_FR5")));

            B1Form form = NewForm("BOY_FR5");
            form.SaveToXML();
            AddonData.IsXmlMode = true;
            try
            {
                Assert.Null(B1Form.GetFromXml("BOY_FR5"));
            }
            finally
            {
                AddonData.IsXmlMode = false;
            }
        }

        [Fact]
        public void AFormShorterThanWantedIsNotCached()
        {
            B1Form form = NewForm("BOY_FR6");
            // The form was created 300 high. At 289 no file is written and the status bar says so;
            // at 290 the layout is saved.
            form.Resize(400, 289);
            form.SaveToXML();
            Assert.False(File.Exists(CacheFile("BOY_FR6")));
            Assert.Equal(SboTranslation.XmlWasNotSaved, Connection.SboApplication.StatusBar.LastText);

            form.Resize(400, 290);
            form.SaveToXML();
            Assert.True(File.Exists(CacheFile("BOY_FR6")));
        }

        [Fact]
        public void ALogInstanceLoadsTheLayoutOnTheLogTable()
        {
            B1Form form = NewForm("BOY_FR7");
            form.InnerForm.DataSources.DBDataSources.Add("@BOY_T");
            form.EditTexts.Add("E_1", "").InnerEditText.DataBind.SetBound(true, "@BOY_T", "U_F");
            form.SaveToXML();

            // Bindings to @BOY_T are moved to @ABOY_T, so a value set on the log table's data
            // source shows in E_1.
            B1Form log = B1Form.GetFromXmlAsLogInstance("BOY_FR7", new List<LogInstanceTableReplace> { new LogInstanceTableReplace("@BOY_T", "@ABOY_T") });

            Assert.Equal("@ABOY_T", log.EditTexts["E_1"].InnerEditText.DataBind.TableName);
            log.DBDatasources["@ABOY_T"].SetValue("U_F", "old");
            Assert.Equal("old", log.EditTexts["E_1"].Value);
        }

        [Fact]
        public void ModeSwitchesFollowTheFormModeAndDriveAutoManagedItems()
        {
            B1Form form = NewForm("BOY_FR8", false, "BOY_FR8OBJ");
            B1Item[] items = AddLabels(form, 14, 14);
            form.MassSetEnabledStatus(BoAutoFormMode.afm_Find, false, items[0]);
            form.MassSetVisibility(BoAutoFormMode.afm_Add, false, "L_1");

            form.SwitchToUpdate();
            Assert.Equal(BoFormMode.fm_UPDATE_MODE, form.Mode);
            form.SwitchToAdd();
            // A second SwitchToUpdate, made while in add mode, leaves the form in add mode.
            form.SwitchToUpdate();
            Assert.Equal(BoFormMode.fm_ADD_MODE, form.Mode);
            // Per-mode settings take effect in their mode: L_1 hides in add mode and L_0 is
            // disabled in find mode.
            Assert.False(items[1].Visible);
            form.SwitchToFind();
            Assert.False(items[0].Enabled);
            form.SwitchToHistory();
            Assert.Equal(7, (int)form.Mode);
            form.SwitchToOK();
            Assert.Equal(BoFormMode.fm_OK_MODE, form.Mode);
        }

        [Fact]
        public void UnknownItemsThrow()
        {
            B1Form form = NewForm("BOY_FR9");
            form.Buttons.Add("B_1", "");

            Assert.Throws<ItemNotFoundByUidException>(() => form.GetItem("NOPE"));
            Assert.Throws<ItemNotFoundByIndexException>(() => form.GetItem(99));
            Assert.Throws<InvalidItemException>(() => form.ActiveItem = "NOPE");
            Assert.ThrowsAny<Exception>(() => form.Items["NOPE"]);
            Assert.ThrowsAny<Exception>(() => form.EditTexts["NOPE"]);
            // MassHide throws at the unknown uid, but only after hiding B_1, which is listed
            // first.
            Assert.ThrowsAny<Exception>(() => form.MassHide("B_1", "NOPE"));
            Assert.False(form.Items["B_1"].Visible);
        }
    }
}
