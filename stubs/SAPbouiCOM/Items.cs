// Stand-in for the SAP Business One client's UI API (SAPbouiCOM): the items of a form and their type-specific parts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    public class Items
    {
        private readonly Form _form;
        private readonly List<Item> _items = new List<Item>();

        internal Items(Form form)
        {
            _form = form;
        }

        internal IEnumerable<Item> All => _items;

        public int Count => _items.Count;

        public Item Add(string UniqueID, BoFormItemTypes Type)
        {
            _form.Check();
            if (Find(UniqueID) != null)
                throw Application.Error("Item - Already exists  [66000-16]");
            var item = new Item(_form, UniqueID, Type);
            _items.Add(item);
            return item;
        }

        /// <summary>An item by its 0-based position or its unique id; throws when there is none.</summary>
        public Item Item(object Index)
        {
            _form.Check();
            var item = Index is int ? _items.ElementAtOrDefault((int)Index) : Find(Index as string);
            if (item == null)
                throw Application.Error("Item - Invalid item  [66000-33]");
            return item;
        }

        internal Item Find(string uid)
        {
            return _items.FirstOrDefault(x => x.UniqueID == uid);
        }
    }

    public class Item
    {
        private readonly Form _form;
        private readonly List<Tuple<BoAutoManagedAttr, int, BoModeVisualBehavior>> _autoManaged = new List<Tuple<BoAutoManagedAttr, int, BoModeVisualBehavior>>();

        internal Item(Form form, string uid, BoFormItemTypes type)
        {
            _form = form;
            UniqueID = uid;
            Type = type;
            switch (type)
            {
                case BoFormItemTypes.it_EDIT:
                case BoFormItemTypes.it_EXTEDIT:
                    Specific = new EditText(form);
                    break;
                case BoFormItemTypes.it_STATIC:
                    Specific = new StaticText();
                    break;
                case BoFormItemTypes.it_BUTTON:
                    Specific = new Button();
                    break;
                case BoFormItemTypes.it_COMBO_BOX:
                    Specific = new ComboBox(form);
                    break;
                case BoFormItemTypes.it_LINKED_BUTTON:
                    Specific = new LinkedButton();
                    break;
                case BoFormItemTypes.it_PICTURE:
                    Specific = new PictureBox();
                    break;
                case BoFormItemTypes.it_GRID:
                    Specific = new Grid();
                    break;
                case BoFormItemTypes.it_MATRIX:
                    Specific = new Matrix(this);
                    break;
            }
        }

        internal Form Form => _form;
        public string UniqueID { get; }
        public BoFormItemTypes Type { get; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; } = 80;
        public int Height { get; set; } = 14;
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public int FromPane { get; set; }
        public int ToPane { get; set; }
        public string LinkTo { get; set; } = "";
        public string Description { get; set; } = "";
        public bool AffectsFormMode { get; set; } = true;
        public int TextStyle { get; set; }
        public bool DisplayDesc { get; set; }

        /// <summary>The part of the item's type (EditText, Button, Grid ...); null for types without one.</summary>
        public object Specific { get; }

        /// <summary>The user clicks the item (see the client's default actions of buttons "1" and "2").</summary>
        public void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular)
        {
            _form.UserClicks(this, ClickType, -1);
        }

        public void Update()
        {
        }

        /// <summary>Editable/visible per form mode (a set of BoAutoFormMode flags); applied when an auto-managed form changes mode.</summary>
        public void SetAutoManagedAttribute(BoAutoManagedAttr AutoManagedAttr, int Modes, BoModeVisualBehavior Value)
        {
            _autoManaged.Add(Tuple.Create(AutoManagedAttr, Modes, Value));
        }

        internal void ApplyMode(int modeFlag)
        {
            foreach (var x in _autoManaged.Where(x => (x.Item2 & modeFlag) != 0))
            {
                if (x.Item1 == BoAutoManagedAttr.ama_Editable)
                    Enabled = x.Item3 == BoModeVisualBehavior.mvb_True;
                else
                    Visible = x.Item3 == BoModeVisualBehavior.mvb_True;
            }
        }
    }

    /// <summary>Binding of an edit field or combo box: a user data source (TableName "") or a field of a DB data source.</summary>
    public class DataBind
    {
        private readonly Form _form;

        internal DataBind(Form form)
        {
            _form = form;
        }

        public bool DataBound { get; private set; }
        public string TableName { get; private set; } = "";
        public string Alias { get; private set; } = "";

        public void SetBound(bool Bound, string TableName = "", string Alias = "")
        {
            DataBound = Bound;
            this.TableName = TableName ?? "";
            this.Alias = Alias ?? "";
        }

        internal string Read(string own)
        {
            if (!DataBound)
                return own;
            var sources = _form.DataSources;
            return TableName == "" ? sources.UserDataSources.Item(Alias).ValueEx : sources.DBDataSources.Item(TableName).GetCurrent(Alias);
        }

        internal bool Write(string value)
        {
            if (!DataBound)
                return false;
            var sources = _form.DataSources;
            if (TableName == "")
                sources.UserDataSources.Item(Alias).ValueEx = value;
            else
                sources.DBDataSources.Item(TableName).SetCurrent(Alias, value);
            return true;
        }
    }

    public class EditText
    {
        private string _value = "";

        internal EditText(Form form)
        {
            DataBind = new DataBind(form);
        }

        public DataBind DataBind { get; }
        public int TabOrder { get; set; }
        public bool IsPassword { get; set; }
        public BoScrollBars ScrollBars { get; set; }

        /// <summary>The text, read from and written to the bound data source.</summary>
        public string Value
        {
            get { return DataBind.Read(_value); }
            set
            {
                if (!DataBind.Write(value ?? ""))
                    _value = value ?? "";
            }
        }
    }

    public class StaticText
    {
        public string Caption { get; set; } = "";
    }

    public class Button
    {
        public string Caption { get; set; } = "";
    }

    public class ComboBox
    {
        private string _value = "";

        internal ComboBox(Form form)
        {
            DataBind = new DataBind(form);
        }

        public DataBind DataBind { get; }
        public ValidValues ValidValues { get; } = new ValidValues();
        public int TabOrder { get; set; }
        public string Value => DataBind.Read(_value);

        internal void SetValue(string value)
        {
            if (!DataBind.Write(value ?? ""))
                _value = value ?? "";
        }
    }

    public class ValidValues
    {
        private readonly List<string> _values = new List<string>();

        public int Count => _values.Count;

        /// <summary>
        /// The description is dropped in this stub, so only the value is kept and checked for
        /// duplicates; the client's ValidValues keeps each description with its value.
        /// </summary>
        public void Add(string Value, string Description)
        {
            if (_values.Contains(Value))
                throw Application.Error("Valid value - Value already exists  [66000-13]");
            _values.Add(Value);
        }

        /// <summary>
        /// SearchKey is ignored here, so Index is always taken as a 0-based position; the client
        /// also removes by value or by description when psk_ByValue or psk_ByDescription is given.
        /// </summary>
        public void Remove(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index)
        {
            var index = Convert.ToInt32(Index);
            if (index < 0 || index >= _values.Count)
                throw Application.Error("Valid value - Not found");
            _values.RemoveAt(index);
        }
    }

    public class LinkedButton
    {
        public BoLinkedObject LinkedObject { get; set; } = BoLinkedObject.lf_None;
    }

    public class PictureBox
    {
        public string Picture { get; set; } = "";
    }

    public class Grid
    {
        internal Grid()
        {
            Columns = new GridColumns(this);
        }

        public DataTable DataTable { get; set; }
        public BoMatrixSelect SelectionMode { get; set; } = BoMatrixSelect.ms_Auto;
        public int CollapseLevel { get; set; }
        public GridColumns Columns { get; }
        public CommonSetting CommonSetting { get; } = new CommonSetting();

        /// <summary>
        /// Does nothing in this stub; the client's grid resizes its columns to fit their content.
        /// </summary>
        public void AutoResizeColumns()
        {
        }
    }

    /// <summary>The grid's columns are those of its data table.</summary>
    public class GridColumns
    {
        private readonly Grid _grid;
        private readonly Dictionary<string, GridColumn> _columns = new Dictionary<string, GridColumn>();

        internal GridColumns(Grid grid)
        {
            _grid = grid;
        }

        public GridColumn Item(object Index)
        {
            if (_grid.DataTable == null)
                throw Application.Error("Grid - No data table");
            var uid = _grid.DataTable.Columns.Item(Index).Name;
            GridColumn column;
            if (!_columns.TryGetValue(uid, out column))
                _columns[uid] = column = new GridColumn(uid);
            return column;
        }
    }

    public class GridColumn
    {
        internal GridColumn(string uid)
        {
            TitleObject = new TitleObject { Caption = uid };
        }

        public TitleObject TitleObject { get; }
    }

    public class TitleObject
    {
        public string Caption { get; set; }
    }

    public class CommonSetting
    {
        private readonly Dictionary<int, int> _rowFontColors = new Dictionary<int, int>();

        public void SetRowFontColor(int Row, int Color)
        {
            _rowFontColors[Row] = Color;
        }

        public int GetRowFontColor(int Row)
        {
            int color;
            return _rowFontColors.TryGetValue(Row, out color) ? color : 0;
        }
    }

    /// <summary>A matrix with 1-based rows; every cell holds an edit text.</summary>
    public class Matrix
    {
        private readonly List<int> _selected = new List<int>();

        internal Matrix(Item item)
        {
            Columns = new Columns(item);
        }

        public Columns Columns { get; }
        public int RowCount { get; private set; }

        public void AddRow(int RowCount = 1)
        {
            for (var i = 0; i < RowCount; i++)
                Columns.AddRow(++this.RowCount);
        }

        public void SelectRow(int Row, bool Select, bool MultiSelect)
        {
            if (Row < 1 || Row > RowCount)
                throw Application.Error("Matrix - Row out of range");
            if (!MultiSelect)
                _selected.Clear();
            _selected.Remove(Row);
            if (Select)
                _selected.Add(Row);
        }

        /// <summary>The next selected row after FirstRow, or -1.</summary>
        public int GetNextSelectedRow(int FirstRow = 0, BoOrderType OrderType = BoOrderType.ot_RowOrder)
        {
            // OrderType is ignored, so this always returns the lowest selected row above FirstRow,
            // as with ot_RowOrder. For example, with rows 5 and 2 selected, FirstRow 0 gives 2 and
            // FirstRow 2 gives 5; the client's ot_SelectionOrder would instead follow the order in
            // which the rows were selected.
            return _selected.Where(x => x > FirstRow).DefaultIfEmpty(-1).Min();
        }
    }

    public class Columns
    {
        private readonly Item _item;
        private readonly List<Column> _columns = new List<Column>();

        internal Columns(Item item)
        {
            _item = item;
        }

        /// <summary>
        /// Type is ignored in this stub, so every cell of the new column holds an EditText; the
        /// client makes cells of the given item type, such as check boxes or combo boxes.
        /// </summary>
        public Column Add(string UniqueID, BoFormItemTypes Type)
        {
            var column = new Column(_item, UniqueID);
            _columns.Add(column);
            for (var row = 1; row <= ((Matrix)_item.Specific).RowCount; row++)
                column.Cells.Add(row);
            return column;
        }

        public Column Item(object Index)
        {
            var column = Index is int ? _columns.ElementAtOrDefault((int)Index) : _columns.FirstOrDefault(x => x.UniqueID == Index as string);
            if (column == null)
                throw Application.Error("Matrix - Column not found");
            return column;
        }

        internal void AddRow(int row)
        {
            foreach (var column in _columns)
                column.Cells.Add(row);
        }
    }

    public class Column
    {
        internal Column(Item item, string uid)
        {
            UniqueID = uid;
            Cells = new Cells(item);
        }

        public string UniqueID { get; }
        public Cells Cells { get; }
    }

    public class Cells
    {
        private readonly Item _item;
        private readonly List<Cell> _cells = new List<Cell>();

        internal Cells(Item item)
        {
            _item = item;
        }

        /// <summary>The cell of a 1-based row.</summary>
        public Cell Item(object Index)
        {
            var row = Convert.ToInt32(Index);
            if (row < 1 || row > _cells.Count)
                throw Application.Error("Matrix - Row out of range");
            return _cells[row - 1];
        }

        internal void Add(int row)
        {
            _cells.Add(new Cell(_item, row));
        }
    }

    public class Cell
    {
        private readonly Item _item;
        private readonly int _row;

        internal Cell(Item item, int row)
        {
            _item = item;
            _row = row;
            Specific = new EditText(null);
        }

        public object Specific { get; }

        /// <summary>The user clicks the cell (a regular click selects its row; ct_Double raises et_DOUBLE_CLICK).</summary>
        public void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular)
        {
            _item.Form.UserClicks(_item, ClickType, _row);
        }
    }
}
