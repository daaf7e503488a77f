/*
 * Keeps a static registry of live add-on form instances and routes SAP Business One UI events to
 * them. Form classes are found by reflection: concrete IModuleFormEx types with a B1Form attribute
 * are recorded as user forms, or as system forms paired with their class when they derive from
 * ModuleFormSystemForm, and these records feed the event filters. User forms enter ModuleForms
 * through AddNewForm, while system form instances are created in the item handlers when a
 * decorated form type loads. Each handler narrows ModuleForms to the form classes declared in the
 * dispatching assembly, with that list cached per assembly, and forwards the event to the wrapper
 * whose unique ID matches. Registration has to run before AddNewForm and SetupEventFilter, and
 * MarkCurrentOpenFormsAsDead before SetupEventFilterForDeadForms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using SBO.AddonLogic.Control;
using SBO.AddonLogic.Entities;
using SBO.AddonLogic.Extensions;
using SBO.AddonLogic.Model;
using SBO.UI;
using SBO.UI.Events;
using SBO.UI.SystemForms;
using SBO.DataAccess;
using System.IO;

namespace SBO.AddonLogic
{
    public static class ModuleFormAdapterExFormController
    {
        /// <summary>
        /// Item UID of the RELOAD button placed on dead forms; SetupEventFilterForDeadForms filters
        /// item-pressed events on this same UID.
        /// </summary>
        internal const string DeadFormReloadButtonItemUid = "BOYSBOREFR";

        /// <summary>
        /// Maps each decorated form type to true for system forms and false for user forms. It
        /// stays null until MarkCurrentOpenFormsAsDead runs, and SetupEventFilterForDeadForms adds
        /// nothing while it is null.
        /// </summary>
        internal static Dictionary<string, bool> DeadFormTypes;

        /// <summary>
        /// One wrapper per opened form instance; the item handlers remove a wrapper when its form
        /// reports being closed.
        /// </summary>
        internal static readonly List<ModuleFormAdapterExWrapper> ModuleForms = new List<ModuleFormAdapterExWrapper>();

        /// <summary>
        /// Attributes of decorated forms that do not derive from ModuleFormSystemForm; AddNewForm
        /// rejects a form whose type is in neither this list nor DecoratedSystemForms.
        /// </summary>
        private static readonly List<B1FormAttribute> DecoratedUserForms = new List<B1FormAttribute>();
        /// <summary>
        /// System form attributes paired with the class to instantiate when a form of that type
        /// loads; FindAndRegisterFormsAutomatically adds each class at most once.
        /// </summary>
        private static readonly List<KeyValuePair<B1FormAttribute, Type>> DecoratedSystemForms = new List<KeyValuePair<B1FormAttribute, Type>>();
        /// <summary>
        /// Cache from assembly full name to the Namespace.Name strings of every concrete
        /// IModuleFormEx type in that assembly, read and filled under a lock in GetFormsForModule.
        /// </summary>
        private static readonly Dictionary<string, List<string>> CachedModuleAdapters = new Dictionary<string, List<string>>();
        /// <summary>
        /// Reload actions per form type; on a dead user form the RELOAD button appears only when
        /// the first entry for its type has a non-null ActionOnReload.
        /// </summary>
        public static List<DeadFormAction> DeadFormActions = new List<DeadFormAction>();

        /// <summary>
        /// Throws unless the form's FormType was registered by one of the RegisterForms methods.
        /// The wrapper is added before SetupLogInstanceSupport runs, so a lookup by unique ID
        /// during that call can already find it.
        /// </summary>
        internal static void AddNewForm(ModuleFormAdapterEx moduleForm)
        {
            if (DecoratedUserForms.All(x => x.FormType != moduleForm.FormType) &&
                DecoratedSystemForms.All(x => x.Key.FormType != moduleForm.FormType))
                throw new Exception("Remember to add a B1Form attribute to your form instance before using it. FormType: " + moduleForm.FormType);
            ModuleForms.Add(new ModuleFormAdapterExWrapper(
                moduleForm.TypeEx,
                moduleForm.UniqueID,
                moduleForm,
                GetFullNameFromType(moduleForm.GetType())));
            moduleForm.SetupLogInstanceSupport();
        }

        /// <summary>
        /// Builds Namespace.Name rather than Type.FullName, so a class Inner nested in Outer in
        /// namespace A.B gives "A.B.Inner"; the wrapper's FullTypeName and the cached assembly
        /// lists both use this form, which lets GetModuleFormsForModule compare them.
        /// </summary>
        private static string GetFullNameFromType(Type type)
        {
            return string.Format("{0}.{1}", type.Namespace, type.Name);
        }

        /// <summary>
        /// Has no effect when no wrapper has this unique ID. Once flagged, the item handlers offer
        /// every item event to the form's log-instance trigger, whatever form raised it.
        /// </summary>
        internal static void SubscribeLogInstanceOpen(ModuleFormAdapterEx instance)
        {
            var wrapper = ModuleForms.FirstOrDefault(x => x.UniqueId == instance.UniqueID);
            if (wrapper != null) wrapper.IsSubscribedToLogInstanceOpen = true;
        }

        /// <summary>
        /// Returns the first wrapper's form with this unique ID, or default(T) when there is none.
        /// For a form object that is not IConvertible, Convert.ChangeType only accepts the form's
        /// exact runtime class as T.
        /// </summary>
        internal static T GetFormFromUniqueId<T>(string uniqueId)
        {
            var wrapper = ModuleForms.FirstOrDefault(x => x.UniqueId == uniqueId);
            if (wrapper != null) return (T)Convert.ChangeType(wrapper.Form, typeof(T));
            return default(T);
        }

        /// <summary>
        /// Like the overload above, but the wrapper's form type must match as well.
        /// </summary>
        internal static T GetFormFromUniqueId<T>(string uniqueId, string formType)
        {
            var wrapper = ModuleForms.FirstOrDefault(x => x.UniqueId == uniqueId && x.FormType == formType);
            if (wrapper != null) return (T)Convert.ChangeType(wrapper.Form, typeof(T));
            return default(T);
        }

        /// <summary>
        /// User forms get FORM_UNLOAD plus the event types from their attribute. System forms also
        /// get FORM_LOAD, which the item handlers need in order to create their instances. No
        /// deduplication is done, so a type listed in an attribute can be added twice.
        /// </summary>
        internal static AddonEventFilter SetupEventFilter()
        {
            var finalFilter = new AddonEventFilter();
            foreach (var form in DecoratedUserForms)
            {
                finalFilter.Add(new AddonFilterEntry(SAPbouiCOM.BoEventTypes.et_FORM_UNLOAD, form.FormType));
                foreach (var type in form.B1EventTypes)
                    finalFilter.Add(new AddonFilterEntry(type, form.FormType));
            }
            foreach (var form in DecoratedSystemForms)
            {
                finalFilter.Add(new AddonFilterEntry(SAPbouiCOM.BoEventTypes.et_FORM_LOAD, form.Key.FormType));
                finalFilter.Add(new AddonFilterEntry(SAPbouiCOM.BoEventTypes.et_FORM_UNLOAD, form.Key.FormType));
                foreach (var type in form.Key.B1EventTypes)
                    finalFilter.Add(new AddonFilterEntry(type, form.Key.FormType));
            }
            return finalFilter;
        }

        /// <summary>
        /// Scans the assembly that declares the module's class; any failure is shown through
        /// Addon.ShowError rather than thrown.
        /// </summary>
        public static void RegisterFormsWithAttributeAutomatically(IModule addonModule)
        {
            try
            {
                FindAndRegisterFormsAutomatically(Assembly.GetAssembly(addonModule.GetType()));
            }
            catch (Exception ex)
            {
                Addon.ShowError(ex);
            }
        }
        /// <summary>
        /// Relies on Assembly.GetCallingAssembly, so it has to be called directly from the SBO
        /// function's own assembly; called through code in another assembly, it would scan that
        /// assembly instead.
        /// </summary>
        public static void RegisterSboFunctionFormsWithAttributeAutomatically(AddonData addonData)
        {
            try
            {
                FindAndRegisterFormsAutomatically(Assembly.GetCallingAssembly()); // Get the SBO Function
            }
            catch (Exception ex)
            {
                Addon.ShowError(ex);
            }
        }

        /// <summary>
        /// Runs in two steps: first, when a decorated system form type loads, it creates and
        /// registers the matching classes that this module declares; then it forwards the event to
        /// this module's registered forms and removes those that close.
        /// </summary>
        internal static void EventItem(B1ItemEvent pVal, ModuleAdapter moduleAdapter)
        {
            var moduleAssembly = Assembly.GetAssembly(moduleAdapter.GetType());
            var formsForModule = GetFormsForModule(moduleAssembly);
            var systemForm = DecoratedSystemForms.Where(x => x.Key.FormType == pVal.FormTypeEx).ToList();
            if (systemForm.Any() && pVal.IsFormLoading())
            {
                // Only system form classes declared in this module's assembly are instantiated, so
                // with two modules decorating the same form type, each one creates only its own
                // instance.
                foreach (var systemFormType in systemForm.Where(x => formsForModule.Contains(GetFullNameFromType(x.Value))))
                {
                    var modForm = Activator.CreateInstance(systemFormType.Value) as ModuleFormSystemForm;
                    if (modForm != null)
                    {
                        var form = new B1Form(pVal.FormUID);
                        // The wrapper is registered under the event's form UID before reinflation,
                        // so code running inside ReinflateFromExistingForm can already find the
                        // form by unique ID.
                        ModuleForms.Add(new ModuleFormAdapterExWrapper(
                            pVal.FormTypeEx,
                            pVal.FormUID,
                            modForm,
                            GetFullNameFromType(modForm.GetType())));
                        modForm.ReinflateFromExistingForm(form);
                    }
                }
            }
            
            var moduleFormsForThisModuleAdapter = GetModuleFormsForModule(moduleAssembly);
            // Nothing from this assembly is registered, so nothing needs the event.
            if (moduleFormsForThisModuleAdapter.Count == 0) return;
            // Each call keeps its own pending removals, so a nested item event raised from a form
            // handler leaves the outer call's removals in place.
            var shouldBeRemoved = new List<ModuleFormAdapterExWrapper>();
            try
            {
                // Loops over clones taken from a snapshot list, so handlers may open or close
                // forms, changing ModuleForms, without disturbing this loop.
                var copiedModuleFormsForThisAdapter = moduleFormsForThisModuleAdapter.Select(x => x.Clone()).ToList();
                var subscriptionTriggered = false;
                foreach (var moduleForm in copiedModuleFormsForThisAdapter)
                {
                    // After one subscribed form reports that it opened a log instance, the later
                    // subscribed forms are skipped for this event. The check runs for every
                    // subscribed form of the module, not only the one that raised the event.
                    if (moduleForm.IsSubscribedToLogInstanceOpen && !subscriptionTriggered)
                        subscriptionTriggered = moduleForm.Form.TriggerLogInstanceOpenAndReturnTrueIfFormWasOpened(pVal);
                    // Only the wrapper whose form type and unique ID both match the event receives
                    // it.
                    if (moduleForm.FormType == pVal.FormTypeEx && moduleForm.UniqueId == pVal.FormUID)
                    {
                        moduleForm.Form.EventItem(pVal);
                        if (pVal.IsFormClosed())
                            shouldBeRemoved.Add(moduleForm);
                    }
                }
            }
            finally
            {
                // Runs in finally, so closed forms are removed even when a handler throws. The
                // queued items are clones, so the originals are looked up by unique ID, and the
                // first entry with that ID is removed whatever its type.
                foreach (var remove in shouldBeRemoved)
                {
                    var foundForm = ModuleForms.FirstOrDefault(x => x.UniqueId == remove.UniqueId);
                    if (foundForm != null)
                        ModuleForms.Remove(foundForm);
                }
            }
        }
        /// <summary>
        /// Same flow as EventItem, but the form classes come from the SBO function assembly passed
        /// in rather than from a module adapter's assembly.
        /// </summary>
        internal static void EventItemForSboFunctions(B1ItemEvent pVal, Assembly sboFunctionAssembly)
        {
            var formsForModule = GetFormsForModule(sboFunctionAssembly);
            var systemForm = DecoratedSystemForms.Where(x => x.Key.FormType == pVal.FormTypeEx).ToList();
            if (systemForm.Any() && pVal.IsFormLoading())
            {
                // Compared as Namespace.Name, as the module list holds it, so nested form classes
                // match too.
                foreach (var systemFormType in systemForm.Where(x => formsForModule.Contains(GetFullNameFromType(x.Value))))
                {
                    var modForm = Activator.CreateInstance(systemFormType.Value) as ModuleFormSystemForm;
                    if (modForm != null)
                    {
                        var form = new B1Form(pVal.FormUID);
                        ModuleForms.Add(new ModuleFormAdapterExWrapper(
                            pVal.FormTypeEx,
                            pVal.FormUID,
                            modForm,
                            GetFullNameFromType(modForm.GetType())));
                        modForm.ReinflateFromExistingForm(form);
                    }
                }
            }
            
            var moduleFormsForThisModuleAdapter = GetModuleFormsForModule(sboFunctionAssembly);
            if (moduleFormsForThisModuleAdapter.Count == 0) return;
            // A fresh list per call, as in EventItem, so nested calls keep their own removals.
            var shouldBeRemoved = new List<ModuleFormAdapterExWrapper>();
            try
            {
                // Snapshot clones, so handler-side changes to ModuleForms do not affect this loop.
                var copiedModuleFormsForThisAdapter = moduleFormsForThisModuleAdapter.Select(x => x.Clone()).ToList();
                var subscriptionTriggered = false;
                foreach (var moduleForm in copiedModuleFormsForThisAdapter)
                {
                    // Only the first subscribed form that reports an opened log instance counts
                    // for this event.
                    if (moduleForm.IsSubscribedToLogInstanceOpen && !subscriptionTriggered)
                        subscriptionTriggered = moduleForm.Form.TriggerLogInstanceOpenAndReturnTrueIfFormWasOpened(pVal);
                    if (moduleForm.FormType == pVal.FormTypeEx && moduleForm.UniqueId == pVal.FormUID)
                    {
                        moduleForm.Form.EventItem(pVal);
                        if (pVal.IsFormClosed())
                            shouldBeRemoved.Add(moduleForm);
                    }
                }
            }
            finally
            {
                // Removal matches by unique ID only and runs even when a handler throws.
                foreach (var remove in shouldBeRemoved)
                {
                    var foundForm = ModuleForms.FirstOrDefault(x => x.UniqueId == remove.UniqueId);
                    if (foundForm != null)
                        ModuleForms.Remove(foundForm);
                }
            }
        }

        /// <summary>
        /// Returns a new list of the wrappers whose FullTypeName is one of the assembly's form
        /// classes, so callers can iterate while handlers change ModuleForms.
        /// </summary>
        private static List<ModuleFormAdapterExWrapper> GetModuleFormsForModule(Assembly callingAssembly)
        {
            var moduleFormsForThisModuleAdapter = GetFormsForModule(callingAssembly);
            return ModuleForms.Where(x => moduleFormsForThisModuleAdapter.Contains(x.FullTypeName)).ToList();
        }

        /// <summary>
        /// The lock lets concurrent first lookups scan the assembly only once. A copy is returned
        /// so that callers cannot alter the cached list. If the scan throws, nothing is cached and
        /// the next call scans again.
        /// </summary>
        private static List<string> GetFormsForModule(Assembly callingAssembly)
        {
            lock (CachedModuleAdapters)
            {
                var callingModuleFullName = callingAssembly.FullName;
                List<string> cachedModuleFormsForThisModuleAdapter;
                if (CachedModuleAdapters.ContainsKey(callingModuleFullName))
                    cachedModuleFormsForThisModuleAdapter = CachedModuleAdapters[callingModuleFullName];
                else
                {
                    cachedModuleFormsForThisModuleAdapter = FindModuleFormAdapterExFormsForModule(callingAssembly);
                    CachedModuleAdapters.Add(callingModuleFullName, cachedModuleFormsForThisModuleAdapter);
                }
                return cachedModuleFormsForThisModuleAdapter.ToList();
            }
        }

        /// <summary>
        /// Matches on the active form's unique ID only, not its type. If the form's handler leaves
        /// BubbleEvent true, help processing then runs for that form.
        /// </summary>
        internal static void EventMenu(B1MenuEvent pVal, ModuleAdapter moduleAdapter, B1Form activeForm)
        {
            var moduleFormsForThisModuleAdapter = GetModuleFormsForModule(Assembly.GetAssembly(moduleAdapter.GetType()));
            foreach (var moduleForm in moduleFormsForThisModuleAdapter)
            {
                if (moduleForm.UniqueId == activeForm.UniqueID)
                {
                    moduleForm.Form.EventMenu(pVal);
                    if(pVal.BubbleEvent)
                        HelpController.ProcessHelpEventModuleFormAdapterEx(pVal, moduleAdapter, moduleForm.Form);
                }
            }
        }

        /// <summary>
        /// Same matching as EventMenu, but without the help processing step.
        /// </summary>
        internal static void EventMenuForSboFunctions(B1MenuEvent pVal, B1Form activeForm, Assembly sboFunctionAssembly)
        {
            var moduleFormsForThisModuleAdapter = GetModuleFormsForModule(sboFunctionAssembly);
            foreach (var moduleForm in moduleFormsForThisModuleAdapter)
            {
                if (moduleForm.UniqueId == activeForm.UniqueID)
                {
                    moduleForm.Form.EventMenu(pVal);
                }
            }
        }

        /// <summary>
        /// Form data events need both form type and unique ID to match.
        /// </summary>
        internal static void EventFormData(B1FormDataEvent pVal, ModuleAdapter moduleAdapter)
        {
            var moduleFormsForThisModuleAdapter = GetModuleFormsForModule(Assembly.GetAssembly(moduleAdapter.GetType()));
            foreach (var moduleForm in moduleFormsForThisModuleAdapter)
                if (moduleForm.FormType == pVal.FormTypeEx && moduleForm.UniqueId == pVal.FormUid)
                    moduleForm.Form.EventFormData(pVal);
        }

        /// <summary>
        /// Same matching as EventFormData, using the SBO function assembly's form classes.
        /// </summary>
        internal static void EventFormDataForSboFunctions(B1FormDataEvent pVal, Assembly sboFunctionAssembly)
        {
            var moduleFormsForThisModuleAdapter = GetModuleFormsForModule(sboFunctionAssembly);
            foreach (var moduleForm in moduleFormsForThisModuleAdapter)
                if (moduleForm.FormType == pVal.FormTypeEx && moduleForm.UniqueId == pVal.FormUid)
                    moduleForm.Form.EventFormData(pVal);
        }

        /// <summary>
        /// Right-click events are matched on unique ID only.
        /// </summary>
        internal static void EventRightClick(B1RightClickEvent pVal, ModuleAdapter moduleAdapter)
        {
            var moduleFormsForThisModuleAdapter = GetModuleFormsForModule(Assembly.GetAssembly(moduleAdapter.GetType()));
            foreach (var moduleForm in moduleFormsForThisModuleAdapter)
                if (moduleForm.UniqueId == pVal.FormUid)
                    moduleForm.Form.EventRightClick(pVal);
        }

        internal static void EventRightClickForSboFunctions(B1RightClickEvent pVal, Assembly sboFunctionAssembly)
        {
            var moduleFormsForThisModuleAdapter = GetModuleFormsForModule(sboFunctionAssembly);
            foreach (var moduleForm in moduleFormsForThisModuleAdapter)
                if (moduleForm.UniqueId == pVal.FormUid)
                    moduleForm.Form.EventRightClick(pVal);
        }

        /// <summary>
        /// External events are matched on unique ID only.
        /// </summary>
        internal static void EventExternal(ExternalEvent pVal, ModuleAdapter moduleAdapter)
        {
            var moduleFormsForThisModuleAdapter = GetModuleFormsForModule(Assembly.GetAssembly(moduleAdapter.GetType()));
            foreach (var moduleForm in moduleFormsForThisModuleAdapter)
                if (moduleForm.UniqueId == pVal.FormUid)
                    moduleForm.Form.EventExternal(pVal);
        }

        internal static void EventExternalForSboFunctions(ExternalEvent pVal, Assembly sboFunctionAssembly)
        {
            var moduleFormsForThisModuleAdapter = GetModuleFormsForModule(sboFunctionAssembly);
            foreach (var moduleForm in moduleFormsForThisModuleAdapter)
                if (moduleForm.UniqueId == pVal.FormUid)
                    moduleForm.Form.EventExternal(pVal);
        }

        /// <summary>
        /// Widget events identify their form through pVal.B1Form rather than a UID field.
        /// </summary>
        internal static void EventWidget(B1WidgetEvent pVal, ModuleAdapter moduleAdapter)
        {
            var moduleFormsForThisModuleAdapter = GetModuleFormsForModule(Assembly.GetAssembly(moduleAdapter.GetType()));
            foreach (var moduleForm in moduleFormsForThisModuleAdapter)
                if (moduleForm.UniqueId == pVal.B1Form.UniqueID)
                    moduleForm.Form.EventWidget(pVal);
        }

        internal static void EventWidgetForSboFunctions(B1WidgetEvent pVal, Assembly sboFunctionAssembly)
        {
            var moduleFormsForThisModuleAdapter = GetModuleFormsForModule(sboFunctionAssembly);
            foreach (var moduleForm in moduleFormsForThisModuleAdapter)
                if (moduleForm.UniqueId == pVal.B1Form.UniqueID)
                    moduleForm.Form.EventWidget(pVal);
        }

        /// <summary>
        /// Calls SetupLastValueItems on every registered form of this module, whatever its type or
        /// unique ID.
        /// </summary>
        internal static void SetupLastValueItems(ModuleAdapter moduleAdapter)
        {
            var moduleFormsForThisModuleAdapter = GetModuleFormsForModule(Assembly.GetAssembly(moduleAdapter.GetType()));
            foreach (var moduleForm in moduleFormsForThisModuleAdapter)
                moduleForm.Form.SetupLastValueItems();
        }

        /// <summary>
        /// Only the first B1Form attribute is used, inherited ones included, and types without one
        /// are skipped. Classes derived from ModuleFormSystemForm go to DecoratedSystemForms once
        /// per class; any other class has its attribute appended to DecoratedUserForms.
        /// </summary>
        private static void FindAndRegisterFormsAutomatically(Assembly assembly)
        {
            try
            {
                foreach (var form in assembly.GetTypes().Where(type => typeof(IModuleFormEx).IsAssignableFrom(type) && !type.IsAbstract))
                {
                    var attributes = form.GetCustomAttributes(typeof(B1FormAttribute), true);
                    if (attributes.Length == 0) continue;
                    var attribute = attributes[0] as B1FormAttribute;
                    if (attribute == null) continue;
                    if (form.IsSubclassOf(typeof(ModuleFormSystemForm)))
                    {
                        if (DecoratedSystemForms.All(x => x.Value != form))
                            DecoratedSystemForms.Add(new KeyValuePair<B1FormAttribute, Type>(attribute, form));
                    }
                    else
                        DecoratedUserForms.Add(attribute);
                }
            }
            catch (ReflectionTypeLoadException ex)
            {
                // GetTypes throws before the loop starts when any type fails to load, so nothing
                // from the assembly is registered. The message joins each loader exception's text
                // with its fusion log when it has one, separated by blank lines.
                var builder = new StringBuilder();
                foreach (var exception in ex.LoaderExceptions)
                {
                    builder.AppendLine(exception.Message);
                    var fileNotFoundException = exception as FileNotFoundException;
                    if (!string.IsNullOrEmpty(fileNotFoundException?.FusionLog))
                    {
                        builder.AppendLine("Fusion Log:");
                        builder.AppendLine(fileNotFoundException.FusionLog);
                    }
                    builder.AppendLine();
                }
                throw new Exception(builder.ToString(), ex);
            }
        }

        /// <summary>
        /// Rebuilds DeadFormTypes, then marks each open form of those types whose UID is in
        /// openFormUids: it prefixes the title, draws a four-pixel border from picture boxes, and
        /// may add a RELOAD button.
        /// </summary>
        internal static void MarkCurrentOpenFormsAsDead(ICollection<string> openFormUids)
        {
            var exceptFormTypes = new List<string>
            {
                "BOY_SBO_FORMSPY"
            };
            // Distinct only removes duplicates within each list; a form type that is decorated
            // both as a user and as a system form makes Add throw ArgumentException.
            DeadFormTypes = new Dictionary<string, bool>();
            foreach (var distinctUserForm in DecoratedUserForms.Select(x => x.FormType).Distinct())
                DeadFormTypes.Add(distinctUserForm, false);
            foreach (var distinctSystemForm in DecoratedSystemForms.Select(x => x.Key.FormType).Distinct())
                DeadFormTypes.Add(distinctSystemForm, true);

            foreach (var deadformType in DeadFormTypes)
            {
                var formType = deadformType.Key;
                // Forms not listed in openFormUids are left untouched even if their type matches.
                var all = SBO.UI.B1Form.GetFormsOfType(formType).Where(x => openFormUids.Contains(x.UniqueID));
                foreach (var form in all)
                {
                    // Any exception while marking one form is swallowed by the catch below, and
                    // the loop carries on with the next form.
                    try
                    {
                        var deadFormTitle = "[DEAD FORM INSTANCE]";
                        // A form whose title already has the prefix is skipped, so repeated calls
                        // do not stack borders or buttons.
                        if (form.Title.StartsWith(deadFormTitle)) continue;
                        form.Title = deadFormTitle + " " + form.Title;
                        // The using ends the freeze even if one of the Add calls throws.
                        using (form.Freeze())
                        {
                            var addonResourceFolder = Addon.AddonData.GetAddonResourceFolder();
                            int pictureBoxWidth = 4;
                            // The left and top strips sit at the origin; the right and bottom ones
                            // are moved in by the strip width, so a form 600 wide gets its right
                            // strip at x = 596.
                            form.PictureBoxes.Add("SBOdeadL", addonResourceFolder + "\\deadLeftRight.bmp", pictureBoxWidth, 2000);
                            form.PictureBoxes.Add("SBOdeadT", addonResourceFolder + "\\deadTopBottom.bmp", 2000, pictureBoxWidth);
                            form.PictureBoxes.Add("SBOdeadR", addonResourceFolder + "\\deadLeftRight.bmp", pictureBoxWidth, 2000).Move(form.ClientWidth - pictureBoxWidth, 0);
                            form.PictureBoxes.Add("SBOdeadB", addonResourceFolder + "\\deadTopBottom.bmp", 2000, pictureBoxWidth).Move(0, form.ClientHeight - pictureBoxWidth);
                            // Every system form type and the excepted type get RELOAD; a user form
                            // type gets it only when a reload action is registered for it.
                            if (deadformType.Value || exceptFormTypes.Contains(formType))
                                form.Buttons.Add(DeadFormReloadButtonItemUid, "RELOAD", 45);
                            else if (DeadFormActions.FirstOrDefault(x => x.FormType == formType)?.ActionOnReload != null)
                                form.Buttons.Add(DeadFormReloadButtonItemUid, "RELOAD", 45);
                        }
                    }
                    catch
                    {
                        // don't sweat
                    }
                }
            }
        }

        /// <summary>
        /// Lists every concrete IModuleFormEx type, with or without a B1Form attribute, as
        /// Namespace.Name; loader failures are reported the same way as in
        /// FindAndRegisterFormsAutomatically.
        /// </summary>
        internal static List<string> FindModuleFormAdapterExFormsForModule(Assembly assembly)
        {
            try
            {
                var forms = new List<string>();
                foreach (var form in assembly.GetTypes().Where(type => typeof(IModuleFormEx).IsAssignableFrom(type) && !type.IsAbstract))
                {
                    forms.Add(GetFullNameFromType(form));
                }
                return forms;
            }
            catch (ReflectionTypeLoadException ex)
            {
                var builder = new StringBuilder();
                foreach (var exception in ex.LoaderExceptions)
                {
                    builder.AppendLine(exception.Message);
                    var fileNotFoundException = exception as FileNotFoundException;
                    if (!string.IsNullOrEmpty(fileNotFoundException?.FusionLog))
                    {
                        builder.AppendLine("Fusion Log:");
                        builder.AppendLine(fileNotFoundException.FusionLog);
                    }
                    builder.AppendLine();
                }
                throw new Exception(builder.ToString(), ex);
            }
        }

        /// <summary>
        /// Adds one item-pressed filter on the RELOAD button for each type in DeadFormTypes,
        /// including user types that got no button.
        /// </summary>
        internal static void SetupEventFilterForDeadForms(AddonEventFilter finalFilter)
        {
            if (DeadFormTypes == null) return;
            foreach (var deadFormType in DeadFormTypes)
            {
                var formType = deadFormType.Key;
                finalFilter.Add(
                    B1EventTypes.ItemPressed,
                    new B1EventFilterForm(formType, new B1EventFilterItem(DeadFormReloadButtonItemUid))
                    );
            }
        }
    }
}
