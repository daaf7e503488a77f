/*
 * Base class for an add-on form. The form either loads from a cached XML file or builds itself,
 * registers with ModuleFormAdapterExFormController, and passes events on to hosted B1 user
 * controls, .NET user controls and anchored items. The public constructor reads the form type from
 * the B1Form attribute, and LoadedFromXml then creates the inner form. A static flag marks the
 * next form created as a history window: TriggerLogInstanceOpenAndReturnTrueIfFormWasOpened sets
 * it while it creates a new instance of the same type, LoadedFromXml reads it to get table
 * replacements, and SetupLogInstanceSupport clears it. Setting PaneLevel also shows or hides the
 * .NET user controls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SAPbouiCOM;
using SBO.AddonLogic.LRF;
using SBO.AddonLogic.Model;
using SBO.Businesslogic;
using SBO.UI.Events;
using SBO.UI.FormItems;
using SBO.UI.HostedForm;
using SBO.UI.HostedForm.Control;
using SBO.UI.Utilities;
using Control = System.Windows.Forms.Control;
using BoFormMode = SAPbouiCOM.BoFormMode;
using Component = System.ComponentModel.Component;
using Notification = SBO.UI.Notification;
using HelpEventArgs = SBO.AddonLogic.Model.HelpEventArgs;
using SBO.AddonLogic.Control;
using SBO.UI;

namespace SBO.AddonLogic
{
    public abstract class ModuleFormAdapterEx : B1Form, IModuleFormEx
    {
        private readonly string _title;
        private readonly BoFormBorderStyle _borderStyle;
        /// <summary>
        /// The form size given to the public constructor, or 0 through the internal one.
        /// B1AnchorCollection treats these values as the original form size.
        /// </summary>
        internal readonly int _width;
        internal readonly int _height;
        private readonly string _udoType;
        /// <summary>
        /// Static, so it is shared by every form instance of every type, not kept per form.
        /// </summary>
        private static bool _isNextFormAFormHistoryWindow;

        private IModule _owner;
        private readonly LastValueController _lastValueController = new LastValueController();

        /// <summary>
        /// Takes the form type directly with no attribute check; title, border style, udo type and
        /// size keep their defaults.
        /// </summary>
        internal ModuleFormAdapterEx(string formType)
        {
            TypeEx = formType;
            B1UserControls = new List<IB1UserControl>();
            DotNetUserControls = new DotNetUserControlCollection(this);
            B1Anchors = new B1AnchorCollection(this);
        }

        protected ModuleFormAdapterEx(string title, BoFormBorderStyle borderStyle, int width, int height, string udoType = null)
        {
            B1UserControls = new List<IB1UserControl>();
            DotNetUserControls = new DotNetUserControlCollection(this);
            B1Anchors = new B1AnchorCollection(this);

            _udoType = udoType;
            _title = title;
            _borderStyle = borderStyle;
            _width = width;
            _height = height;

            // Throws when the attribute is missing, when its form type is empty, or when the form
            // type is longer than 20 characters.
            var attribute = Attribute.GetCustomAttribute(GetType(), typeof(B1FormAttribute)) as B1FormAttribute;

            if (attribute == null)
            {
                throw new Exception("Remember to add a B1Form attribute to your form instance before using it. Form title: " + title);
            }

            if (string.IsNullOrEmpty(attribute.FormType))throw new Exception("Form type not provided in you B1Form Attribute");

            if (attribute.FormType.Length > 20)
            {
                throw new Exception("Form type can max be 20 chars. Yours is: " + attribute.FormType + " - " + attribute.FormType.Length + "chars");
            }

            TypeEx = attribute.FormType;
        }

        public bool LoadedFromXml()
        {
            List<LogInstanceTableReplace> replaces = null;

            // Table replacements are fetched only when this form is being opened as a history
            // window.
            if (_isNextFormAFormHistoryWindow)
            {
                replaces = LogInstanceHelper.GetNeededReplacementsForUdo(_udoType);
            }

            var path = GetCachedXmlPath(TypeEx);

            // Uses the cached XML unless the add-on is in XML mode. Returns true only on this
            // path; both paths register the form with AddNewForm.
            if (File.Exists(path) && !AddonData.IsXmlMode)
            {
                LoadFormFromXml(path, GenerateUniqueFormUid(), replaces);

                ModuleFormAdapterExFormController.AddNewForm(this);
                return true;
            }

            // Builds the inner form at the designed size. SetupFormItemCollections and
            // BeginDesignNotification run only on this path, not when the form loads from cache.
            CreateInnerForm(GenerateUniqueFormUid(), _title, _width, _height, TypeEx, _borderStyle, _udoType, true);
            
            SetupFormItemCollections();

            BeginDesignNotification();
            ModuleFormAdapterExFormController.AddNewForm(this);
            return false;
        }

        private static string GetCachedXmlPath(string formType)
        {
            // One cache file per form type and language identifier, so switching language reads a
            // different file.
            return string.Format("{0}\\{1}_{2}.xml",
                Addon.AddonData.GetUserCachedDataFolder(), formType, Addon.LanguageIdentifier);
        }

        public string FormType
        {
            get
            {
                return TypeEx;
            }
        }

        public virtual void EventItem(B1ItemEvent pVal)
        {
            foreach (var control in B1UserControls)
            {
                control.EventItem(pVal);
            }

            // On resize, the .NET user controls are handled first and the anchored items after
            // them.
            if (pVal.IsFormResized(this))
            {
                foreach (var userControl in DotNetUserControls.Controls)
                {
                    userControl.CreatedUserControl.HandleResize(userControl.Placement, this);
                }

                B1Anchors.Resize();
            }

            if (pVal.IsFormClosed())
            {
                // Each control is disposed through Invoke on its own UI thread. Invoke needs a
                // created handle, hence the handle check and the check that the control is not
                // already disposed.
                DotNetUserControls.Controls.ForEach(x =>
                        {
                            if (x.CreatedUserControl.IsHandleCreated && !x.CreatedUserControl.IsDisposed)
                            {
                                x.CreatedUserControl.Invoke(new MethodInvoker(() => x.CreatedUserControl.Dispose()));
                            }
                        });
            }
        }

        public virtual void EventMenu(B1MenuEvent pVal)
        {
            foreach (var control in B1UserControls)
            {
                control.EventMenu(pVal);
            }
        }

        public virtual void EventFormData(B1FormDataEvent pVal)
        {
            foreach (var control in B1UserControls)
            {
                control.EventFormData(pVal);
            }
        }

        public virtual void EventRightClick(B1RightClickEvent pVal)
        {
            foreach (var control in B1UserControls)
            {
                control.EventRightClick(pVal);
            }
        }

        public virtual void EventExternal(ExternalEvent pVal)
        {
            foreach (var control in B1UserControls)
            {
                control.EventExternal(pVal);
            }
        }

        public virtual void EventWidget(B1WidgetEvent pVal)
        {
            foreach (var control in B1UserControls)
            {
                control.EventWidget(pVal);
            }
        }

        public virtual void SetupLastValueItems()
        {
        }

        /// <summary>
        /// A failure while loading only shows a status-bar warning, whereas SaveLastValues lets
        /// exceptions propagate.
        /// </summary>
        public void LoadLastValues()
        {
            try
            {
                _lastValueController.LoadLastValues(this, LastValueItems);
            }
            catch (Exception e)
            {
                Notification.StatusbarWarning("Could not load last saved values: " + e.Message);
            }
        }

        public void SaveLastValues()
        {
            _lastValueController.SaveLastValues(this, LastValueItems);
        }

        public virtual void ShowHelp(HelpEventArgs e)
        {
        }

        /// <summary>
        /// Passed to LogInstanceOpenAdditionalActions once the history data has loaded into the new
        /// form.
        /// </summary>
        public class LogInstanceOpenEventArgs
        {
            public string UdoCode { get; set; }
            public string Key { get; private set; }
            public int Instance { get; set; }

            internal LogInstanceOpenEventArgs(string udoCode, string key, int instance)
            {
                UdoCode = udoCode;
                Key = key;
                Instance = instance;
            }
        }
        #region Properties

        public IModule Owner
        {
            get
            {
                // Found lazily: the first non-abstract IModule type in this form's assembly,
                // matched by exact type against Addon.AddonModules and then cached. Throws if no
                // running module matches, and First throws if the assembly has no such type.
                if (_owner == null)
                {
                    var moduleType = GetType().Assembly.GetTypes().First(type => typeof(IModule).IsAssignableFrom(type) && !type.IsAbstract);

                    for (int i = 0; i < Addon.AddonModules.Count; i++)
                    {
                        var currentModule = Addon.AddonModules[i];
                        if (currentModule.GetType() == moduleType)
                        {
                            _owner = currentModule;
                            return currentModule;
                        }
                    }

                    throw new Exception("Could not find the running module. If you get this exception you are doing something wrong :)");
                }

                return _owner;
            }
        }

        /// <summary>
        /// Launches the help file associated with the calling sbo.addonlogic app
        /// </summary>
        /// <param name="topicId"></param>
        public void OpenHelpFile(string topicId = null)
        {
            HelpController.LaunchHelpFileIfRequired(Owner, new HelpEventArgs(true, topicId));
        }

        #region LastValuesItems

        protected LastValueItemCollection LastValueItems { get; private set; }

        #endregion

        #region UserControls

        public List<IB1UserControl> B1UserControls
        {
            get;
            private set;
        }


        public DotNetUserControlCollection DotNetUserControls
        {
            get;
            private set;
        }

        #endregion
        #endregion

        #region Log Instance

        internal void SetupLogInstanceSupport()
        {
            // A normal form subscribes to log-instance opens; a history window instead clears the
            // flag and does not subscribe.
            if (!_isNextFormAFormHistoryWindow)
            {
                ModuleFormAdapterExFormController.SubscribeLogInstanceOpen(this);
                return;
            }

            _isNextFormAFormHistoryWindow = false;
        }

        internal bool TriggerLogInstanceOpenAndReturnTrueIfFormWasOpened(B1ItemEvent pVal)
        {
            // Acts only on form type "285", on a double-click on item "3" before the action, and
            // on a row other than 0.
            if (pVal.FormTypeEx == "285" && pVal.IsDoubleClick("3", EventState.BeforeAction) && pVal.Row != 0)
            {
                var selectedRow =
                    B1Form.GetForm(pVal.FormUID).Matrixes["3"].Rows.SelectedRows.FirstOrDefault();

                if (selectedRow != null)
                {
                    // Column "5" holds the UDO, column "6" the code and column "1" the instance;
                    // the form opens only when the UDO matches this form's udo type.
                    var udo = selectedRow.GetValueAsString("5");

                    if (udo == _udoType)
                    {
                        // Stops the default handling of the double-click, since this code opens
                        // the form itself.
                        pVal.BubbleEvent = false;

                        var code = selectedRow.GetValueAsString("6");
                        var instance = selectedRow.GetValueAsInteger("1");

                        // Set so that the new instance sees it while it loads and gets the table
                        // replacements.
                        _isNextFormAFormHistoryWindow = true;

                        ModuleFormAdapterEx newForm;
                        try
                        {
                            // Needs a parameterless constructor on the concrete type; the "as"
                            // cast gives null if the new object is not a ModuleFormAdapterEx.
                            newForm = Activator.CreateInstance(GetType()) as ModuleFormAdapterEx;
                        }
                        finally
                        {
                            // The new form consumes the flag while it loads; one that failed or
                            // never loaded must not leave it set for the next form.
                            _isNextFormAFormHistoryWindow = false;
                        }

                        if (newForm == null)
                        {
                            Notification.StatusbarError(SboTranslation.FormNotReadyForHistoryModePleaseCloseAndReopenTheForm);
                            return true;
                        }

                        // The data loads while the form is frozen, and the extra actions run only
                        // when LoadLogInstanceDataAndDisableForm returns true.
                        using (newForm.Freeze())
                        {
                            if (LogInstanceHelper.LoadLogInstanceDataAndDisableForm(newForm, _udoType, code, instance,
                                                                        LogInstanceHelper.GetNeededReplacementsForUdo(_udoType)))
                            {
                                newForm.LogInstanceOpenAdditionalActions(new LogInstanceOpenEventArgs(_udoType, code, instance));
                            }
                        }

                        // Returns true whenever the UDO matched, even if loading the data failed.
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual void LogInstanceOpenAdditionalActions(LogInstanceOpenEventArgs e)
        {
        }

        #endregion
        
        #region PanelevelFacilitations

        /// <summary>
        /// When a paneLevel is switched, all DotNetUserControls are shown or hid depending on their Placement.FromPane and Placement.ToPane
        /// If either of those two is unspecified (=0), they will be shown in all panes
        /// </summary>
        public int PaneLevel
        {
            get { return InnerForm.PaneLevel; }
            set
            {
                // The inner form switches pane first, then each .NET user control is shown or
                // hidden for the new pane.
                InnerForm.PaneLevel = value;
                DotNetUserControls.HandlePanelevelSwitch(value);
            }
        }

        #endregion

        /// <summary>
        /// Publicly settable, so a form can replace the collection that EventItem resizes.
        /// </summary>
        public B1AnchorCollection B1Anchors { get; set; }
    }
}
