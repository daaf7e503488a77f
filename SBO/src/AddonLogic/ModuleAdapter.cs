/*
 * Base class for an add-on module. It holds the module's data, its event filter and the collection
 * of its forms, and passes each incoming event on to those forms. Most event handlers first hand
 * the event to ModuleFormAdapterExFormController. They then go through every registered module
 * form, set its CurrentForm to the form the event came from, and call the matching handler on that
 * form. Setup and lifecycle hooks are virtual and either do nothing or return null or an empty
 * list, so a derived module overrides only the ones it needs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SAPbouiCOM;
using SBO.AddonLogic.Control;
using SBO.AddonLogic.Model;
using SBO.Feedback.Control;
using SBO.UI;
using SBO.UI.Events;
using SBO.UI.FormItems;
using Control = System.Windows.Forms.Control;
using BoFormMode = SAPbouiCOM.BoFormMode;
using Status = SBOLicense.SboLicenseStatus;

namespace SBO.AddonLogic
{
	public abstract class ModuleAdapter : IModule
	{
		/// <summary>
		/// Each module must build its own filter. The constructor does not call this method; it
		/// starts EventFilter out as a new empty filter.
		/// </summary>
		public abstract AddonEventFilter SetupEventFilter();

		/// <summary>
		/// Defaults: license check off, empty product identifier, and no forms until
		/// RegisterModuleFormsAutomatically fills ModuleForms.
		/// </summary>
		protected ModuleAdapter(AddonData addonData)
		{
			AddonData = addonData;
			EventFilter = new AddonEventFilter();
			ModuleForms = new ModuleFormCollection();
			ModuleLicenseCheck = false;
            ModuleProductIdentifier = string.Empty;
		}

		protected ModuleFormCollection ModuleForms { get; private set; }

		public AddonData AddonData { get; protected set; }

		public string ModuleProductIdentifier { get; set; }

		public AddonEventFilter EventFilter { get; protected set; }

		public bool ModuleLicenseCheck { get; set; }

		public string OverwrittenHelpFileName { get; set; }

		/// <summary>
		/// Every module form gets the event; this loop does no filtering by form type.
		/// </summary>
		public virtual void EventItem(B1ItemEvent pVal, B1Form eventForm)
		{
			ModuleFormAdapterExFormController.EventItem(pVal, this);

			foreach (var moduleForm in ModuleForms)
			{
				moduleForm.CurrentForm = eventForm;
				moduleForm.EventItem(pVal, eventForm);
			}
		}

		public virtual void EventMenu(B1MenuEvent pVal, B1Form eventForm)
		{
			ModuleFormAdapterExFormController.EventMenu(pVal, this, eventForm);

			foreach (var moduleForm in ModuleForms)
			{
				moduleForm.CurrentForm = eventForm;
				moduleForm.EventMenu(pVal, eventForm);
				// Checked after each form's handler. Once any form sets BubbleEvent to false, help
				// is skipped for that form and for every form after it, although those forms still
				// receive EventMenu.
				if (pVal.BubbleEvent)
				{
					HelpController.ProcessHelpEventModuleFormAdapter(pVal, this, moduleForm,
					                                                 eventForm);
				}
			}
		}

		public virtual void EventPrint(B1PrintEvent pVal, B1Form eventForm)
		{
			foreach (var moduleForm in ModuleForms)
			{
				moduleForm.CurrentForm = eventForm;
				moduleForm.EventPrint(pVal, eventForm);
			}
		}

		public virtual void EventProgressBar(B1ProgressBarEvent pVal)
		{
			foreach (var moduleForm in ModuleForms)
			{
				moduleForm.EventProgressBar(pVal);
			}
		}

		public virtual void EventReportData(B1ReportDataEvent pVal, B1Form eventForm)
		{
			foreach (var moduleForm in ModuleForms)
			{
				moduleForm.CurrentForm = eventForm;
				moduleForm.EventReportData(pVal, eventForm);
			}
		}

		public virtual void EventRightClick(B1RightClickEvent pVal, B1Form eventForm)
		{
			// Unlike most of the other handlers, this one does not update CurrentForm; forms get
			// eventForm only as an argument.
			ModuleFormAdapterExFormController.EventRightClick(pVal, this);

			foreach (var moduleForm in ModuleForms)
			{
				moduleForm.EventRightClick(pVal, eventForm);
			}
		}

		public virtual void EventStatusBar(string text, BoStatusBarMessageType messageType)
		{
			foreach (var moduleForm in ModuleForms)
			{
				moduleForm.EventStatusBar(text, messageType);
			}
		}

		public virtual void EventExternal(ExternalEvent pVal, B1Form eventForm)
		{
			ModuleFormAdapterExFormController.EventExternal(pVal, this);

			foreach (var moduleForm in ModuleForms)
			{
				moduleForm.CurrentForm = eventForm;
				moduleForm.EventExternal(pVal, eventForm);
			}
		}

		public virtual void EventFormData(B1FormDataEvent pVal, B1Form eventForm)
		{
			ModuleFormAdapterExFormController.EventFormData(pVal, this);

			foreach (var moduleForm in ModuleForms)
			{
				moduleForm.CurrentForm = eventForm;
				moduleForm.EventFormData(pVal, eventForm);
			}
		}

		public virtual void SetupData()
		{}

		public virtual void PostStartup()
		{}

		public virtual void SetupFields(ref bool metadataChanges)
		{}

		/// <summary>
		/// Languages are looked up for the module passed in, not for this instance.
		/// </summary>
		public void SetupLanguageAutomatically(IModule callingModule)
		{
			ModuleAdapterController.FindAndApplyLanguages(callingModule);
		}

		public virtual void SetupLanguage()
		{}

		public virtual void SetupMenuItems()
		{}

		public virtual void SetupUDO(ref bool metadataChanges)
		{}

		public virtual void SetupTables(ref bool metadataChanges)
		{}

		public virtual void SetupKeys(ref bool metadataChanges)
		{}

        public virtual void RemoveMenuItems()
        {}
		
        /// <summary>
        /// Null means the module provides no permission tree.
        /// </summary>
        public virtual PermissionTree SetupUserPermissionTree()
		{
			return null;
		}

		public virtual List<HelpButtonEntry> SetupHelpButtons()
		{
		    return new List<HelpButtonEntry>();
		}

		public virtual FeedbackModule ReportFeedback()
		{
			return null;
		}

		/// <summary>
		/// Until this runs, ModuleForms is empty and the event loops call nothing.
		/// </summary>
		public virtual void RegisterModuleFormsAutomatically(IModule callingModule)
		{
			ModuleFormAdapterController.FindAndRegisterIModuleForms(callingModule, ModuleForms, AddonData);
		}

		public virtual void RegisterHostedB1FormsAutomatically(IModule callingModule)
		{
			HostedB1FormAdapterController.FindAndRegisterHostedB1Forms(callingModule, AddonData);
		}

		public virtual void EventUpgrade(Version previousVersion, Version runningVersion, ref bool metadataChanges)
		{}

		public virtual void PostLicenseCheck(Status licenseStatus)
		{}

		public virtual void EventShutdown(bool fullShutdown)
		{}

		public virtual void SetupWidgets()
		{}

		public virtual void EventWidget(B1WidgetEvent pVal)
		{
			ModuleFormAdapterExFormController.EventWidget(pVal, this);

			foreach (var moduleForm in ModuleForms)
			{
				// Widget events carry their own form, so CurrentForm is taken from pVal rather
				// than from a parameter.
				moduleForm.CurrentForm = pVal.B1Form;
				moduleForm.EventWidget(pVal);
			}
		}

        /// <summary>
        /// Not virtual: the controller's setup always runs first, then each form's
        /// SetupLastValueItems.
        /// </summary>
        public void SetupLastValueItems()
        {
            ModuleFormAdapterExFormController.SetupLastValueItems(this);

            foreach (var moduleForm in ModuleForms)
            {
                moduleForm.SetupLastValueItems();
            }
        }

        /// <summary>
        /// Null means there are no dead-form actions.
        /// </summary>
        public virtual List<DeadFormAction> SetupDebugDeadFormActions()
        {
            return null;
        }
	}
	
}
