/*
 * Shows a grid of user data sources for two forms side by side and marks each row as Same or
 * Different. The constructor first calls DesignForm so the data table and grid exist, then runs
 * Fill inside a Freeze block. Fill reaches both items only through the GridCompare and
 * DataTableCompare properties, which look them up by the ids in the nested structs. The two
 * description strings become the captions of the two value columns.
 */
using System.Collections.Generic;
using System.Drawing;
using SAPbouiCOM;
using SBO.UI;
using SBO.UI.FormItems;

namespace SBO.AddonLogic.View
{
    [B1Form(FormType)]
    public class FormSpyUserdatasourceComparerForm : ModuleFormAdapterEx
    {
        #region Form and Object Id's
        public const string FormType = "SBO_SBO_FSCUDS";

        /// <summary>
        /// All the tables uid and columns id
        /// </summary>
        private struct DataTable
        {
            public struct Compare
            {
                public const string Uid = "BOY_DT1";

                public struct Columns
                {
                    public const string UsdUid = "BOY_DT1A";
                    public const string Type = "BOY_DT1B";
                    public const string Form1Value = "BOY_DT1C";
                    public const string Form2Value = "BOY_DT1D";
                    public const string CompareStatus = "BOY_DT1E";
                }
            }
        }

        /// <summary>
        /// All the grid id's
        /// </summary>
        private struct Grid
        {
            public const string Compare = "BOY_G1";
        }

        #endregion

        /// <summary>
        /// The list must not be null, since Fill reads its Count before looping; its order becomes
        /// the row order of the grid.
        /// </summary>
        public FormSpyUserdatasourceComparerForm(string form1Description, string form2Description, List<FormSpyForm.UserDatasoureCompareObject> compareObjects)
            : base("Compare: Userdatasources", BoFormBorderStyle.fbs_Fixed, 800, 600)
        {
            DesignForm();
            using (Freeze())
            {
                Fill(form1Description, form2Description, compareObjects);
            }
        }

        private void Fill(string form1, string form2, List<FormSpyForm.UserDatasoureCompareObject> compareObjects)
        {
            // All rows are added up front so that each SetValue below can address an existing row
            // by its 0-based index.
            DataTableCompare.Rows.Add(compareObjects.Count);
            int counter = 0;
            foreach (FormSpyForm.UserDatasoureCompareObject comObj in compareObjects)
            {
                // rowCounter is the same row counted from 1 and goes to SetRowFontColor, while
                // SetValue takes the 0-based counter; for the third object counter is 2 and
                // rowCounter is 3.
                int rowCounter = counter + 1;
                DataTableCompare.SetValue(DataTable.Compare.Columns.UsdUid, counter, comObj.Uid);
                DataTableCompare.SetValue(DataTable.Compare.Columns.Type, counter, comObj.Type);
                DataTableCompare.SetValue(DataTable.Compare.Columns.Form1Value, counter, comObj.Form1Value);
                DataTableCompare.SetValue(DataTable.Compare.Columns.Form2Value, counter, comObj.Form2Value);
                // The two values are compared with != only; when they differ the status is
                // Different and the row font turns red, otherwise the status is Same and the
                // colour is left unchanged.
                if (comObj.Form1Value != comObj.Form2Value)
                {
                    DataTableCompare.SetValue(DataTable.Compare.Columns.CompareStatus, counter, "Different");
                    GridCompare.SetRowFontColor(rowCounter, Color.Red);
                }
                else
                {
                    DataTableCompare.SetValue(DataTable.Compare.Columns.CompareStatus, counter, "Same");
                }
                counter++;
            }
            // The grid is disabled so it only displays data; captions are set after the rows are
            // filled, and the status column's title is left blank.
            GridCompare.Enabled = false;
            GridCompare.CollapseLevel = 1;
            GridCompare.Columns[DataTable.Compare.Columns.CompareStatus].TitleObject.Caption = "";
            GridCompare.Columns[DataTable.Compare.Columns.UsdUid].TitleObject.Caption = "Uid";
            GridCompare.Columns[DataTable.Compare.Columns.Type].TitleObject.Caption = "Type";
            GridCompare.Columns[DataTable.Compare.Columns.Form1Value].TitleObject.Caption = form1;
            GridCompare.Columns[DataTable.Compare.Columns.Form2Value].TitleObject.Caption = form2;

            // Resizing runs last so the widths fit both the filled values and the new captions.
            GridCompare.AutoResizeColumns();

        }

        #region Underlying Objects
        private B1Grid GridCompare
        {
            get
            {
                return Grids[Grid.Compare];
            }
        }

        private B1DataTable DataTableCompare
        {
            get
            {
                return DataTables[DataTable.Compare.Uid];
            }
        }

        #endregion
        #region XML Design

        private void DesignForm()
        {
            // When LoadedFromXml reports true nothing is added here, and Fill relies on the table
            // and grid already being present.
            if (LoadedFromXml())
                return;

            var tableCompare = DataTables.Add(DataTable.Compare.Uid);

            // CompareStatus is added before the other four columns, so it is the first column of
            // the table; each column holds up to 254 characters, and the two value columns use the
            // text field type.
            tableCompare.Columns.Add(DataTable.Compare.Columns.CompareStatus, BoFieldsType.ft_AlphaNumeric, 254);
            tableCompare.Columns.Add(DataTable.Compare.Columns.UsdUid, BoFieldsType.ft_AlphaNumeric, 254);
            tableCompare.Columns.Add(DataTable.Compare.Columns.Type, BoFieldsType.ft_AlphaNumeric, 254);
            tableCompare.Columns.Add(DataTable.Compare.Columns.Form1Value, BoFieldsType.ft_Text, 254);
            tableCompare.Columns.Add(DataTable.Compare.Columns.Form2Value, BoFieldsType.ft_Text, 254);


            // The grid is bound to this table and sized 780 by 560 inside the 800 by 600 form.
            Grids.Add(Grid.Compare, tableCompare, 780, 560, BoMatrixSelect.ms_Auto);

            // SaveToXML is called only after every item has been added.
            SaveToXML();
        }

        #endregion
    }
}
