using System;
using System.Collections.Generic;

namespace SBOLicense
{
    /// <summary>
    /// Beschreibt das generische Ergebnis eines Lizenz-Checks.
    /// </summary>
    public class License
    {
        private string _productName;
        private bool _dbValid;
        private bool _isLicenseTemporary;
        private Dictionary<string, SBO.AddonLogic.LicenseComponent> _licenseGroups;
        private string _edition;
        private Version _version;
        private Version _highestVersionNotInBeta;
        private string _customerIdentifier;
        private int _numberOfUsers;
        private DateTime _validTo;
        private DateTime _validFrom;
        private string _productIdentifier;
        private string _invalidReasonText;
        private SboLicenseStatus _status;
		private Model.AdditionalData _additionalData;
		private bool _maintenanceWarning;

        /// <summary>
        /// The constructor is internal, so only this assembly creates results. Every new result
        /// starts as not valid and must be switched to Valid explicitly.
        /// </summary>
        internal License()
        {
            // The component table starts empty rather than null, so callers can enumerate it on
            // any result, even when no components were added.
            Components = new Dictionary<string, SBO.AddonLogic.LicenseComponent>();
            Model.AdditionalData additionalData = new Model.AdditionalData();
            // These defaults make the maintenance window open-ended until real data replaces it.
            // Any date lies between MinValue and MaxValue, so every check date counts as inside
            // the window.
            additionalData.MaintenanceFrom = DateTime.MinValue;
            additionalData.MaintenanceTo = DateTime.MaxValue;
            AdditionalData = additionalData;
            IsLicenseTemporary = false;
            // The database table counts as valid by default. Only a check that finds a problem
            // should set this to false.
            DbValid = true;
            // NotValid is the starting state, so a check that fails part way still reports an
            // invalid licence.
            Status = SboLicenseStatus.NotValid;
            // The reason text is set together with NotValid, so a fresh result never shows an
            // invalid status without a reason. Setting Status to Valid later does not clear this
            // text.
            InvalidReasonText = Validation.ReasonTexts.mg7FxQj879(0);
        }

		/// <summary>
		/// Status der Lizenz.
		/// </summary>
        public SboLicenseStatus Status
        {
            get { return _status; }
            internal set { _status = value; }
        }

        /// <summary>
        /// Ein menschenlesbarer Grund, warum das <see cref="Status"/> nicht den Wert <see cref="SboLicenseStatus.Valid"/> angenommen hat.
        /// </summary>
        public string InvalidReasonText
        {
            get { return _invalidReasonText; }
            internal set { _invalidReasonText = value; }
        }

        /// <summary>
        /// Der (Produkt-)Name der Lizenz. Im Falle der Addon-Lizenz ist dieser je nach zurückgelieferter Lizenz vom Typ 'SAP' oder 'Custom'.
        /// Ist kein Name gesetzt, wird <see cref="ProductIdentifier"/> zurückgegeben.
        /// </summary>
        public string ProductName
        {
            get
            {
                // An empty name is treated like a missing one. If both the name and
                // ProductIdentifier are unset, the getter returns null.
                if (String.IsNullOrEmpty(this._productName))
                {
                    return ProductIdentifier;
                }
                else
                {
                    return _productName;
                }
            }
            internal set { _productName = value; }
        }

        /// <summary>
        /// Eindeutige Identifikation der Lizenz.
        /// </summary>
        public string ProductIdentifier
        {
            get { return _productIdentifier; }
            internal set { _productIdentifier = value; }
        }

        /// <summary>
        /// Zeitpunkt, ab dem <see cref="Status"/> den Wert <see cref="SboLicenseStatus.Valid"/> annimmt.
        /// Jeder andere Status ist dann 'ungültig'.
        /// </summary>
        public DateTime ValidFrom
        {
            get { return _validFrom; }
            internal set { _validFrom = value; }
        }

        /// <summary>
        /// Zeitpunkt, bis zu dem <see cref="Status"/> den Wert <see cref="SboLicenseStatus.Valid"/> annimmt. Bei gleichem ablaufdatum ist der Status derr Lizenz noch Gültig
        /// </summary>
        public DateTime ValidTo
        {
            // This is a plain stored value with no comparison logic of its own. On a new result it
            // is DateTime.MinValue until the check assigns a date.
            get { return _validTo; }
            internal set { _validTo = value; }
        }

        /// <summary>
        /// Sofern diese Lizenz von der Anzahl der Benutzer beeinflusst wird, wird hier die Anzahl
        /// lizensierter Benutzern (concurrent Users) zurück gegeben.
        /// </summary>
        /// <remarks>
        /// Mehr als nur den Wert als "Gültigkeit" anzusehen, ist falsch. Insbesonders sollte man nicht einfach einen Alert in der Applikation ausgeben,
        /// wenn der Wert 0 ist. Es ist gut möglich, dass die Lizenz noch eine "gültige" Anzahl Benutzer hatte bevor die Gültigkeit zu Ende ging.
        /// </remarks>
        public int NumberOfUsers
        {
            get
            {
                return _numberOfUsers;
            }
            internal set { _numberOfUsers = value; }
        }

        /// <summary>
        /// Eine eindeutige Kennung des Kunden.
        /// </summary>
        public string CustomerIdentifier
        {
            get { return _customerIdentifier; }
            internal set { _customerIdentifier = value; }
        }

        /// <summary>
        /// Die Version dieses Addons.
        /// </summary>
        public Version Version
        {
            // Both version properties stay null until the check assigns them, so callers must
            // handle null before comparing versions.
            get { return _version; }
            internal set { _version = value; }
        }

        /// <summary>
        /// Die höchste Version, die nicht Beta ist.
        /// </summary>
        public Version HighestVersionNotInBeta
        {
            get { return _highestVersionNotInBeta; }
            internal set { _highestVersionNotInBeta = value; }
        }

        /// <summary>
        /// Die Edition des Produktes, das diese Lizenz repräsentiert.
        /// </summary>
        public string Edition
        {
            get { return _edition; }
            internal set { _edition = value; }
        }

        /// <summary>
        /// Gibt eine Aufzählung der diversen <see cref="SBO.AddonLogic.LicenseComponent">LicenseGroups</see> dieser Lizenz zurück.
        /// </summary>
        public Dictionary<string, SBO.AddonLogic.LicenseComponent> Components
        {
            // Keys use the dictionary's default comparer, which is case-sensitive for strings.
            // Adding a second component with an existing key throws, while assigning through the
            // indexer replaces the entry.
            get { return _licenseGroups; }
            internal set { _licenseGroups = value; }
        }

        /// <summary>
        /// Information darüber, ob die interne Datenbank-Tabelle, die die DUP-Lizenz enthält, gültig ist. Falls sie nicht gültig ist, oder falls
        /// diese Eigenschaft auf <c>false</c> steht, sind die zurück gegebenen Werte ggf. falsch.
        /// </summary>
        public bool DbValid
        {
            get { return _dbValid; }
            internal set { _dbValid = value; }
        }

        /// <summary>
        /// Prüft, ob die Lizenz zeitlich begrenzt ist. Zeitlich begrenzte Lizenzen sind auf den Kunden zugeschnitten (also kein Produkt).
        /// </summary>
        public bool IsLicenseTemporary
        {
            get { return _isLicenseTemporary; }
            internal set { _isLicenseTemporary = value; }
        }

        /// <summary>
        /// Zusatzdaten
        /// </summary>
        public Model.AdditionalData AdditionalData { get { return _additionalData; } internal set { _additionalData = value; } }

        /// <summary>
        /// Gibt den Wert true oder false für Wartungswarnung zurück
        /// </summary>
        public bool MaintenanceWarning { get { return _maintenanceWarning; } internal set { _maintenanceWarning = value; } }

    }
}
