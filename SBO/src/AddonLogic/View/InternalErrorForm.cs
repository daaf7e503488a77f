/*
 * Builds a read-only error report form without a title bar from add-on data and an exception. The
 * title carries a subject line; the fields show add-on identity, message, stack trace, source and
 * installation number; a bottom line summarizes time, connections, database and user. DesignForm
 * runs first to create the items, then the constructor fills everything inside a Freeze block.
 * Most environment lookups are wrapped in try/catch, so a failing lookup leaves a fixed
 * placeholder such as "?" or "-" instead of stopping the form. The readonly fields are assigned
 * only in the constructor.
 */
using System;
using System.Globalization;
using SAPbouiCOM;
using SBO.Enviroment;
using SBO.UI;
using SBO.UI.FormItems;

namespace SBO.AddonLogic.View
{
    [B1Form(FormType, B1EventTypes.ItemPressed)]
    internal class InternalErrorForm : ModuleFormAdapterEx
    {
        #region Form and Object Id's

        internal const string FormType = "BOY_SBO_INTERROR";

        /// <summary>
        /// All the edit texts and their id
        /// </summary>
        private struct EditText
        {
            public const string Addon = "E01";
            public const string Details = "E02";
            public const string Message = "E03";
            public const string Source = "E04";
            public const string InstallNo = "E05";
        }

        /// <summary>
        /// All the static texts and their id
        /// </summary>
        private struct StaticText
        {
            public const string Addon = "S01";
            public const string Details = "S02";
            public const string Message = "S03";
            public const string Source = "S04";
            public const string InstallNo = "S05";
            public const string Additional = "S06";
        }

        /// <summary>
        /// All the Userdatasources and their id
        /// </summary>
        private struct Userdatasource
        {
            public const string Addon = "U01";
            public const string Details = "U02";
            public const string Message = "U03";
            public const string Source = "U04";
            public const string InstallNo = "U05";
        }

        #endregion

        /// <summary>
        /// Subject line used as the form title; it gets a suffix when maintenance has expired.
        /// </summary>
        private readonly string _subject;

        /// <summary>
        /// Add-on name, product identifier and process platform; stays null when no add-on data is
        /// passed.
        /// </summary>
        private readonly string _addonDetails;
        private readonly string _addonMessage;
        private readonly string _stackTrace;
        private readonly string _addOnVersion;
        /// <summary>
        /// Raw SAP version from the cached startup information, null when that information is
        /// absent.
        /// </summary>
        private readonly int? _sapVersionRaw;
        private readonly string _installationId;
        private readonly string _localization;
        private readonly string _databaseType;
        private readonly string _userName;
        private readonly string _addonHumanName;
        private readonly string _platform;

        /// <summary>
        /// Placeholders for the summary line: OK for a live connection, - for not connected or not
        /// determined, ? for a value that could not be read.
        /// </summary>
        private const string Ok = "OK";
        private const string NotSet = "-";
        private const string Unknown = "?";

        /// <summary>
        /// Either argument may be null: every use of ex is inside a null check, and a null
        /// addonData is caught further down.
        /// </summary>
        public InternalErrorForm(AddonData addonData, Exception ex)
            : base("Detailed Error", SAPbouiCOM.BoFormBorderStyle.fbs_FixedNoTitle, 810, 410)
        {
            DesignForm();

            using (Freeze())
            {
                Centrer();

                // Addon information
                if (addonData != null)
                {
                    try
                    {
                        // Reading the process bitness is guarded so that a failure yields ? in the
                        // details text.
                        _platform = AddonProcess.Is64BitProcess ? "x64" : "x86";
                    }
                    catch (Exception)
                    {
                        _platform = Unknown;
                    }

                    _addonHumanName = addonData.AddonHumanName;
                    _addonDetails = string.Format("{0} [ID: {1} ({2})]", _addonHumanName, addonData.ProductIdentifier, _platform);
                }

                // When addonData is null the name is null, which string.Format writes as empty, so
                // the subject ends in "- ".
                _subject = string.Format("Error from SAP Business One Addon - {0}", _addonHumanName);



                //if internal error is due to the fact that the maintenance is expired then add this to the error subject.
                try
                {
                    // The suffix with the installation id is added only when the license status is
                    // MaintenanceExpired and the maintenance end is before today; any exception
                    // from the license lookup is swallowed and leaves the subject unchanged.
                    if (Addon.License.Status == SBOLicense.SboLicenseStatus.MaintenanceExpired
                        && Addon.License.AdditionalData.MaintenanceTo < DateTime.Today)
                    {
                        _subject += string.Format(" [Out of maintenance ({0})]", Addon.CurrentInstallationId);
                    }
                }
                catch
                {
                }

                Title = _subject;

                // Add stacktrace and message to user control
                if (ex != null)
                {
                    // Every NUL character in the exception text is replaced with the two visible
                    // characters backslash and zero before it is stored or shown.
                    _stackTrace = ex.ToString().Replace("\0", "\\0");
                    UserDatasources[Userdatasource.Details].ValueAsString = _stackTrace;

                    // The source line is written only when both Source and TargetSite are
                    // available; otherwise that field stays empty.
                    if (ex.Source != null && ex.TargetSite != null)
                    {
                        UserDatasources[Userdatasource.Source].ValueAsString =
                            string.Format("{0} | Method failed: {1}", ex.Source.Replace("\0", "\\0"), ex.TargetSite.ToString().Replace("\0", "\\0"));
                    }

                    _addonMessage = ex.Message.Replace("\0", "\\0");
                    UserDatasources[Userdatasource.Message].ValueAsString = _addonMessage;
                }

                // This sets the base text of the Addon field, which the next try block extends
                // with version data.
                UserDatasources[Userdatasource.Addon].ValueAsString = _addonDetails;

                // Fill additional information
                string dateLoaded = string.Empty;
                string companyUsed = string.Empty;
                string databaseSize = Unknown;
                // These two have no initial value, so every path through the try and its catch
                // must assign both.
                string connectedToUi;
                string connectedToDi;
                string submitedFromLocalization = string.Empty;
                string databaseServerType = string.Empty;
                string userName = string.Empty;

                try
                {
                    SboVersionMajor? sapVersionMajor;
                    // Without cached startup information every value falls back to empty or null;
                    // a null major and raw version format as empty, giving " [SAP Version:  ()]".
                    if (Addon.CachedStartupInformation != null)
                    {
                        _addOnVersion = Addon.CachedStartupInformation.AddonVersion;
                        _sapVersionRaw = Addon.CachedStartupInformation.SapVersionRaw;
                        sapVersionMajor = Addon.CachedStartupInformation.SapVersionMajor;
                        _installationId = Addon.CachedStartupInformation.InstallationId;
                        _localization = Addon.CachedStartupInformation.Localization;
                        _userName = Addon.CachedStartupInformation.UserName;
                    }
                    else
                    {
                        _addOnVersion = string.Empty;
                        _sapVersionRaw = null;
                        sapVersionMajor = null;
                        _installationId = string.Empty;
                        _localization = string.Empty;
                        _userName = string.Empty;
                    }

                    UserDatasources[Userdatasource.Addon].ValueAsString += string.Format(" [Add-On Version: {0}]", _addOnVersion);
                    UserDatasources[Userdatasource.Addon].ValueAsString += string.Format(" [SAP Version: {0} ({1})]", sapVersionMajor, _sapVersionRaw);
                    // The installation id is appended to the field's current value rather than
                    // replacing it.
                    UserDatasources[Userdatasource.InstallNo].ValueAsString += _installationId;
                    submitedFromLocalization = _localization;
                    userName = _userName;
                }
                catch
                {
                }

                try
                {
                    DateTime now = DateTime.Now;
                    // Uptime is shown in hours rounded to two places, so 90 minutes after start
                    // gives "(1.5 hours)"; the current time is written in invariant culture.
                    TimeSpan span = now - Addon.AddonStartTime;
                    dateLoaded = now.ToString(CultureInfo.InvariantCulture) + " (" + Math.Round(span.TotalHours, 2) +
                                 " hours)";

                    // If addonData is null this read throws; the outer catch then sets the
                    // localization to ? and both connection flags to -, while dateLoaded keeps its
                    // value and the company and server type stay empty.
                    if (addonData.ConnectedToUi)
                    {
                        try
                        {
                            // Company and database name are read only when the UI connection is
                            // up; a failure here gives ? but still reports the UI as OK.
                            companyUsed = string.Format("{0} ({1})", Addon.CurrentCompanyName, Addon.CurrentDatabaseName);
                        }
                        catch
                        {
                            companyUsed = Unknown;
                        }

                        connectedToUi = Ok;
                    }
                    else
                    {
                        companyUsed = Unknown;
                        connectedToUi = NotSet;
                    }

                    // Database type and size are queried only with a DI connection, each under its
                    // own guard, so one failing does not hide the other.
                    if (addonData.ConnectedToDi)
                    {
                        connectedToDi = Ok;

                        try
                        {
                            _databaseType = Addon.CurrentDatabaseType.ToString();
                            databaseServerType = _databaseType;
                        }
                        catch
                        {
                            databaseServerType = Unknown;
                        }

                        try
                        {
                            if (Addon.IsHanaConnection)
                            {
                                // Single quotes in the database name are doubled so it can sit
                                // inside the SQL string literal; the query sums column-store table
                                // memory in bytes and divides by 1024 three times to get
                                // gigabytes.
                                string schemaName = (Addon.CurrentDatabaseName ?? string.Empty).Replace("'", "''");
                                double size = DataAccess.DataLayerHelper.GetBestPossibleDataLayerInstance().GetValueAsDouble(
                                    "SELECT sum(MEMORY_SIZE_IN_TOTAL) /1024.0/1024.0/1024.0 AS \"GB\" FROM M_CS_TABLES WHERE SCHEMA_NAME = '" + schemaName + "'",
                                    QueryParsingOptions.NoParsing);
                                databaseSize = string.Format(" ({0}gb)", Math.Round(size, 1));
                            }
                            else
                            {
                                // On SQL Server, sysfiles sizes count 8 KB pages, so dividing by
                                // 128 gives megabytes and by 1024 gigabytes; 256000 pages give
                                // 2000 MB, about 1.95 GB, which rounds to one place and prints as
                                // " (2gb)".
                                double size = DataAccess.DataLayerHelper.GetBestPossibleDataLayerInstance().GetValueAsDouble(
                                        "SELECT SUM(size)/128.0/1024 AS size FROM sysfiles");
                                databaseSize = string.Format(" ({0}gb)", Math.Round(size, 1));
                            }
                        }
                        catch(Exception)
                        {
                            // Final fallback, don't care!
                        }
                    }
                    else
                    {
                        // Without DI, both the connection flag and the server type report as not
                        // available, and databaseSize keeps its initial ?.
                        connectedToDi = NotSet;
                        databaseServerType = Unknown;
                    }
                }
                catch
                {
                    submitedFromLocalization = Unknown;
                    connectedToUi = NotSet;
                    connectedToDi = NotSet;
                }

                // The size comes before the company and already starts with a space, so the DB
                // part reads with two spaces, as in "DB:  (2gb) Company (Db)".
                StaticTexts[StaticText.Additional].Caption =
                    string.Format("Date: {0} | Local: {1} | UI: {2} | DI: {3} [{4}] | DB: {5} {6} | User: {7}", dateLoaded,
                                  submitedFromLocalization, connectedToUi, connectedToDi, databaseServerType,
                                  databaseSize, companyUsed, userName);
            }
        }

        private void DesignForm()
        {
            if (LoadedFromXml())
                return;

            // Five long-text user data sources back the disabled edit texts, and the constructor
            // sets every displayed value through them.
            UserDatasources.Add(Userdatasource.Addon, SAPbouiCOM.BoDataType.dt_LONG_TEXT);
            UserDatasources.Add(Userdatasource.Details, SAPbouiCOM.BoDataType.dt_LONG_TEXT);
            UserDatasources.Add(Userdatasource.Message, SAPbouiCOM.BoDataType.dt_LONG_TEXT);
            UserDatasources.Add(Userdatasource.Source, SAPbouiCOM.BoDataType.dt_LONG_TEXT);
            UserDatasources.Add(Userdatasource.InstallNo, SAPbouiCOM.BoDataType.dt_LONG_TEXT);

            B1StaticText lblProduct = StaticTexts.Add(StaticText.Addon, "Addon:", 45);
            B1StaticText lblMessage = StaticTexts.Add(StaticText.Message, "Message:", 45);
            B1StaticText lblDetail = StaticTexts.Add(StaticText.Details, "Details:", 45);
            B1StaticText lblSource = StaticTexts.Add(StaticText.Source, "Source:", 45);
            B1StaticText lblInstallationNo = StaticTexts.Add(StaticText.InstallNo, "Install No:", 54);
            // The additional-information label is 800 wide, close to the full 810 form width, and
            // starts without text until the constructor sets its caption.
            B1StaticText lblAdditional = StaticTexts.Add(StaticText.Additional, "", 800);

            B1EditText txtAddon = EditTexts.Add(EditText.Addon, string.Empty, Userdatasource.Addon, 711);
            B1EditText txtMessage = EditTexts.Add(EditText.Message, string.Empty, Userdatasource.Message, 711);
            B1EditText txtDetails = EditTexts.AddTextArea(EditText.Details, string.Empty, Userdatasource.Details, 711,
                                                        273, true);
            B1EditText txtSource = EditTexts.Add(EditText.Source, string.Empty, Userdatasource.Source, 489);
            B1EditText txtInstallationNo = EditTexts.Add(EditText.InstallNo, string.Empty, Userdatasource.InstallNo, 138);


            // All edit texts are disabled, so the form only displays data.
            txtAddon.Enabled = false;
            txtMessage.Enabled = false;
            txtDetails.Enabled = false;
            txtSource.Enabled = false;
            txtInstallationNo.Enabled = false;


            // Each later item is placed relative to one already placed, starting from the Addon
            // label at 5,5: labels go below the previous label and edit texts to the right of
            // their label, so the order of these calls matters.
            lblProduct.Move(5, 5);
            txtAddon.PlaceRightTo(lblProduct);

            lblMessage.PlaceBelow(lblProduct);
            txtMessage.PlaceRightTo(lblMessage);

            lblDetail.PlaceBelow(lblMessage);
            txtDetails.PlaceRightTo(lblDetail);

            // The source row goes under the tall details area; its label is first put to the left
            // of the field, then aligned to the details label's left edge.
            txtSource.PlaceBelow(txtDetails);
            lblSource.PlaceLeftTo(txtSource);
            lblSource.Left = lblDetail.Left;

            // The install number label and field follow to the right of the source field on the
            // same row.
            lblInstallationNo.PlaceRightTo(txtSource);
            txtInstallationNo.PlaceRightTo(lblInstallationNo);

            lblAdditional.PlaceBelow(lblSource);

            Buttons.AddOk();

            // Both calls run only on the path that builds the form, not when LoadedFromXml returns
            // true.
            AddEnviromentInformationToTitle();
            SaveToXML();
        }
    }
}
