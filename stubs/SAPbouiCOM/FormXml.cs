// Stand-in for the SAP Business One client's UI API (SAPbouiCOM): a form as XML (Form.GetAsXML) and back (Forms.AddEx with XmlData).
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace SAPbouiCOM
{
    /// <summary>
    /// Shape: Application/forms/action/form with datasources (dbdatasources/action/datasource@tablename,
    /// userdatasources/action/datasource, DataTables/DataTable/Column), items/action/item (with specific and
    /// databind@table@alias) and DataBrowser.
    /// </summary>
    internal static class FormXml
    {
        internal static string Save(Form f)
        {
            var doc = new XmlDocument();
            var root = doc.AppendChild(doc.CreateElement("Application"));
            var form = Add(Add(Add(root, "forms"), "action", "type", "add"), "form",
                "FormType", f.TypeEx, "uid", f.UniqueID, "title", f.Title, "left", f.Left, "top", f.Top, "width", f.Width,
                "height", f.Height, "BorderStyle", (int)f.BorderStyle, "ObjectType", f.BusinessObject.Type, "AutoManaged", f.AutoManaged,
                "SupportedModes", f.SupportedModes, "default_button", f.DefButton, "pane", f.PaneLevel, "visible", f.Visible);
            var sources = Add(form, "datasources");
            var db = Add(Add(sources, "dbdatasources"), "action", "type", "add");
            foreach (var x in f.DataSources.DBDataSources.List)
                Add(db, "datasource", "tablename", x.TableName);
            var uds = Add(Add(sources, "userdatasources"), "action", "type", "add");
            foreach (var x in f.DataSources.UserDataSources.List)
                Add(uds, "datasource", "uid", x.UID, "type", (int)x.DataType);
            var tables = Add(sources, "DataTables");
            foreach (var x in f.DataSources.DataTables.List)
            {
                var table = Add(tables, "DataTable", "Uid", x.UniqueID);
                foreach (var c in x.Columns.List)
                    Add(table, "Column", "Uid", c.Name);
            }
            var items = Add(Add(form, "items"), "action", "type", "add");
            foreach (var x in f.Items.All)
            {
                var item = Add(items, "item", "uid", x.UniqueID, "type", (int)x.Type, "left", x.Left, "top", x.Top, "width", x.Width,
                    "height", x.Height, "visible", x.Visible, "enabled", x.Enabled, "from_pane", x.FromPane, "to_pane", x.ToPane,
                    "linkto", x.LinkTo, "description", x.Description, "AffectsFormMode", x.AffectsFormMode, "TextStyle", x.TextStyle,
                    "DisplayDesc", x.DisplayDesc);
                // Only the specific properties set below are written. A matrix gets no columns and
                // a combo box no valid values, while the client's form XML carries both under
                // specific, so neither survives a Save and Load round trip in this stub.
                var specific = Add(item, "specific");
                var edit = x.Specific as EditText;
                var combo = x.Specific as ComboBox;
                var grid = x.Specific as Grid;
                var bind = edit?.DataBind ?? combo?.DataBind;
                if (edit != null)
                    Set(specific, "TabOrder", edit.TabOrder, "IsPassword", edit.IsPassword, "ScrollBars", (int)edit.ScrollBars);
                if (combo != null)
                    Set(specific, "TabOrder", combo.TabOrder);
                if (x.Specific is StaticText)
                    Set(specific, "caption", ((StaticText)x.Specific).Caption);
                if (x.Specific is Button)
                    Set(specific, "caption", ((Button)x.Specific).Caption);
                if (x.Specific is PictureBox)
                    Set(specific, "picture", ((PictureBox)x.Specific).Picture);
                if (x.Specific is LinkedButton)
                    Set(specific, "LinkedObject", (int)((LinkedButton)x.Specific).LinkedObject);
                if (grid != null)
                    Set(specific, "DataTable", grid.DataTable?.UniqueID ?? "", "SelectionMode", (int)grid.SelectionMode, "CollapseLevel", grid.CollapseLevel);
                if (bind != null && bind.DataBound)
                    Add(item, "databind", "databound", 1, "table", bind.TableName, "alias", bind.Alias);
            }
            Add(form, "DataBrowser", "BrowseBy", f.DataBrowser.BrowseBy);
            return doc.OuterXml;
        }

        /// <summary>Builds a new form from the XML; the creation package's UniqueID wins over the one in the XML.</summary>
        internal static Form Load(Forms forms, FormCreationParams p)
        {
            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(p.XmlData);
            }
            catch (XmlException ex)
            {
                throw Application.Error("Form - XML is not valid: " + ex.Message);
            }
            var fe = doc.GetElementsByTagName("form").OfType<XmlElement>().FirstOrDefault();
            if (fe == null)
                throw Application.Error("Form - XML holds no form");
            var type = fe.GetAttribute("FormType");
            var f = forms.Create(string.IsNullOrEmpty(p.UniqueID) ? fe.GetAttribute("uid") : p.UniqueID, type == "" ? p.FormType : type, false);
            try
            {
                f.Init((BoFormBorderStyle)Int(fe, "BorderStyle", (int)p.BorderStyle), fe.HasAttribute("ObjectType") ? fe.GetAttribute("ObjectType") : p.ObjectType);
                f.Title = fe.GetAttribute("title");
                f.Left = Int(fe, "left", f.Left);
                f.Top = Int(fe, "top", f.Top);
                f.Width = Int(fe, "width", f.Width);
                f.Height = Int(fe, "height", f.Height);
                f.AutoManaged = Bool(fe, "AutoManaged", false);
                f.SupportedModes = Int(fe, "SupportedModes", f.SupportedModes);
                f.DefButton = fe.GetAttribute("default_button");
                f.PaneLevel = Int(fe, "pane", 0);
                var sources = f.DataSources;
                foreach (XmlElement x in fe.SelectNodes(".//dbdatasources//datasource"))
                    if (sources.DBDataSources.Find(x.GetAttribute("tablename")) == null)
                        sources.DBDataSources.Add(x.GetAttribute("tablename"));
                foreach (XmlElement x in fe.SelectNodes(".//userdatasources//datasource"))
                    sources.UserDataSources.Add(x.GetAttribute("uid"), (BoDataType)Int(x, "type", 0));
                foreach (XmlElement x in fe.SelectNodes(".//DataTables/DataTable"))
                {
                    var table = sources.DataTables.Add(x.GetAttribute("Uid"));
                    // Each column is rebuilt from its Uid alone with type 0. The client's form XML
                    // also gives every DataTable column a Type and a MaxLength, which this stub
                    // neither writes nor reads.
                    foreach (XmlElement c in x.SelectNodes("Column"))
                        table.Columns.Add(c.GetAttribute("Uid"), 0);
                }
                foreach (XmlElement x in fe.SelectNodes(".//items//item"))
                    LoadItem(f, x);
                var browser = fe.SelectSingleNode("DataBrowser") as XmlElement;
                if (browser != null)
                    f.DataBrowser.BrowseBy = browser.GetAttribute("BrowseBy");
                f.Visible = Bool(fe, "visible", false);
                return f;
            }
            catch (Exception ex) when (!(ex is COMException))
            {
                forms.Remove(f);
                throw Application.Error("Form - XML is not valid: " + ex.Message);
            }
        }

        private static void LoadItem(Form f, XmlElement x)
        {
            var item = f.Items.Add(x.GetAttribute("uid"), (BoFormItemTypes)Int(x, "type", 0));
            item.Left = Int(x, "left", 0);
            item.Top = Int(x, "top", 0);
            item.Width = Int(x, "width", item.Width);
            item.Height = Int(x, "height", item.Height);
            item.Visible = Bool(x, "visible", true);
            item.Enabled = Bool(x, "enabled", true);
            item.FromPane = Int(x, "from_pane", 0);
            item.ToPane = Int(x, "to_pane", 0);
            item.LinkTo = x.GetAttribute("linkto");
            item.Description = x.GetAttribute("description");
            item.AffectsFormMode = Bool(x, "AffectsFormMode", true);
            item.TextStyle = Int(x, "TextStyle", 0);
            item.DisplayDesc = Bool(x, "DisplayDesc", false);
            var s = x.SelectSingleNode("specific") as XmlElement ?? x.OwnerDocument.CreateElement("specific");
            var edit = item.Specific as EditText;
            var combo = item.Specific as ComboBox;
            var grid = item.Specific as Grid;
            if (edit != null)
            {
                edit.TabOrder = Int(s, "TabOrder", 0);
                edit.IsPassword = Bool(s, "IsPassword", false);
                edit.ScrollBars = (BoScrollBars)Int(s, "ScrollBars", 0);
            }
            if (combo != null)
                combo.TabOrder = Int(s, "TabOrder", 0);
            if (item.Specific is StaticText)
                ((StaticText)item.Specific).Caption = s.GetAttribute("caption");
            if (item.Specific is Button)
                ((Button)item.Specific).Caption = s.GetAttribute("caption");
            if (item.Specific is PictureBox)
                ((PictureBox)item.Specific).Picture = s.GetAttribute("picture");
            if (item.Specific is LinkedButton)
                ((LinkedButton)item.Specific).LinkedObject = (BoLinkedObject)Int(s, "LinkedObject", -1);
            if (grid != null)
            {
                var table = s.GetAttribute("DataTable");
                grid.DataTable = table == "" ? null : f.DataSources.DataTables.Item(table);
                grid.SelectionMode = (BoMatrixSelect)Int(s, "SelectionMode", (int)grid.SelectionMode);
                grid.CollapseLevel = Int(s, "CollapseLevel", 0);
            }
            var bind = x.SelectSingleNode("databind") as XmlElement;
            if (bind != null && (edit != null || combo != null))
                (edit?.DataBind ?? combo.DataBind).SetBound(bind.GetAttribute("databound") == "1", bind.GetAttribute("table"), bind.GetAttribute("alias"));
        }

        private static XmlElement Add(XmlNode parent, string name, params object[] attributes)
        {
            var e = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(e);
            Set(e, attributes);
            return e;
        }

        private static void Set(XmlElement e, params object[] attributes)
        {
            for (var i = 0; i < attributes.Length; i += 2)
            {
                var v = attributes[i + 1];
                e.SetAttribute((string)attributes[i], v is bool ? ((bool)v ? "1" : "0") : Convert.ToString(v, CultureInfo.InvariantCulture));
            }
        }

        private static int Int(XmlElement e, string name, int fallback)
        {
            int v;
            return int.TryParse(e.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : fallback;
        }

        private static bool Bool(XmlElement e, string name, bool fallback)
        {
            return e.HasAttribute(name) ? e.GetAttribute(name) == "1" : fallback;
        }
    }
}
