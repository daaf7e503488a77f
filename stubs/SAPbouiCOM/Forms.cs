// Stand-in for the SAP Business One client's UI API (SAPbouiCOM): the client's list of open forms.
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    public class FormCreationParams
    {
        public string XmlData { get; set; }
        public string UniqueID { get; set; }
        public string FormType { get; set; }
        public string ObjectType { get; set; }
        public BoFormBorderStyle BorderStyle { get; set; } = BoFormBorderStyle.fbs_Sizable;
    }

    /// <summary>The open forms in the order they were opened; the list is shared with timer threads, hence the lock.</summary>
    public class Forms
    {
        private readonly Application _app;
        private readonly List<Form> _forms = new List<Form>();
        private Form _active;
        private int _lastUid;

        internal Forms(Application app)
        {
            _app = app;
        }

        public int Count
        {
            get { lock (_forms) return _forms.Count; }
        }

        /// <summary>A form by its 0-based position or by its unique id; throws when there is none.</summary>
        public Form Item(object Index)
        {
            lock (_forms)
            {
                var form = Index is int ? _forms.ElementAtOrDefault((int)Index) : _forms.FirstOrDefault(x => x.Uid == Index as string);
                if (form != null)
                    return form;
            }
            throw Application.Error("Form - Not found");
        }

        public Form ActiveForm
        {
            get
            {
                lock (_forms)
                    if (_active != null)
                        return _active;
                throw Application.Error("Form - No active form");
            }
        }

        public Form AddEx(FormCreationParams creationPackage)
        {
            if (!string.IsNullOrEmpty(creationPackage.XmlData))
                return FormXml.Load(this, creationPackage);
            var form = Create(creationPackage.UniqueID, creationPackage.FormType, false);
            form.Init(creationPackage.BorderStyle, creationPackage.ObjectType);
            return form;
        }

        internal Form Create(string uid, string formType, bool system)
        {
            lock (_forms)
            {
                if (string.IsNullOrEmpty(uid))
                {
                    do
                        uid = "F_" + ++_lastUid;
                    while (_forms.Any(x => x.Uid == uid));
                }
                else if (_forms.Any(x => x.Uid == uid))
                    throw Application.Error("Form - Already exists  [66000-11]");
                formType = formType ?? "";
                var count = 1;
                while (_forms.Any(x => x.Type == formType && x.Count == count))
                    count++;
                var form = new Form(_app, uid, formType, count, system);
                _forms.Add(form);
                return form;
            }
        }

        internal Form Active
        {
            get { lock (_forms) return _active; }
        }

        internal bool IsActive(Form form)
        {
            lock (_forms)
                return _active == form;
        }

        /// <summary>Makes the form the active one: et_FORM_DEACTIVATE for the one before, et_FORM_ACTIVATE for it.</summary>
        internal void Activate(Form form)
        {
            Form old;
            lock (_forms)
            {
                old = _active;
                if (old == form)
                    return;
                _active = form;
            }
            if (old != null)
                old.RaiseBoth(BoEventTypes.et_FORM_DEACTIVATE);
            if (form != null)
                form.RaiseBoth(BoEventTypes.et_FORM_ACTIVATE);
        }

        /// <summary>A hidden or closed form hands the focus to the last visible form.</summary>
        internal void Leave(Form form)
        {
            Form next;
            lock (_forms)
            {
                if (_active != form)
                    return;
                _active = null;
                next = _forms.LastOrDefault(x => x != form && x.IsShown);
            }
            Activate(next);
        }

        internal void Remove(Form form)
        {
            lock (_forms)
            {
                _forms.Remove(form);
                foreach (var parent in _forms.Where(x => x.SidebarUid == form.Uid))
                    parent.SidebarUid = "";
            }
            form.IsClosed = true;
            Leave(form);
        }
    }
}
