using System;

namespace SBO.AddonLogic
{
    /// <summary>
    /// Enthält Daten einer einzelnen Lizenz-Komponente (z.B. DUP, Ticketing, etc.).
    /// </summary>
    public class LicenseComponent
    {
        /// <summary>
        /// Until the licence logic assigns them, the strings stay null, both dates stay
        /// DateTime.MinValue and the user count stays 0.
        /// </summary>
        private SBOLicense.SboLicenseStatus _status;
        private string _productName;
        private string _productIdentifier;
        private DateTime _validFrom;
        private DateTime _validTo;
        private int _numberOfUsers;
        private string _edition;

        /// <summary>
        /// Gibt den <see cref="SBOLicense.SboLicenseStatus"/> dieser Komponente zurück. Falls <see cref="Status"/> nicht
        /// gleich <see cref="SBOLicense.SboLicenseStatus.Valid"/> ist, sind alle anderen Eigeschaften dieser Komponente
        /// nach Ende der Gültigkeitsperiode Ungültig.
        /// </summary>
        public SBOLicense.SboLicenseStatus Status
        {
            get { return _status; }
            // The setter is internal, so only code in this assembly can change a component's
            // status; consumers can only read it.
            internal set { _status = value; }
        }

        /// <summary>
        /// Der (Produkt-)Name der Lizenz-Komponente. Benutzen Sie die Property <see cref="ProductIdentifier"/>
        /// für (technische) Zwecke, bei denen ein eindeutiger Bezeichner benötigt wird.
        /// </summary>
        public string ProductName
        {
            get { return _productName; }
            internal set { _productName = value; }
        }

        /// <summary>
        /// Eindeutige Identifikation der Lizenz-Komponente. Gibt es Komponenten, die mit anderen Komponenten verhandelt werden und
        /// andere dafür aber überschreiben, wird die verhandelte Lizenz-Komponente den Identifier der ihr übergeordneten Komponente benutzen.
        /// </summary>
        public string ProductIdentifier
        {
            get { return _productIdentifier; }
            internal set { _productIdentifier = value; }
        }

        /// <summary>
        /// Zeitpunkt, ab dem <see cref="Status"/> den Wert <see cref="SBOLicense.SboLicenseStatus.Valid"/> annimmt.
        /// Jeder andere Status ist dann 'ungültig'.
        /// </summary>
        public DateTime ValidFrom
        {
            get { return _validFrom; }
            internal set { _validFrom = value; }
        }

        /// <summary>
        /// Zeitpunkt, bis zu dem <see cref="Status"/> den Wert <see cref="SBOLicense.SboLicenseStatus.Valid"/> annimmt.
        /// </summary>
        public DateTime ValidTo
        {
            // When never assigned, this reads as DateTime.MinValue, so an unset period looks as if
            // it ended long ago.
            get { return _validTo; }
            internal set { _validTo = value; }
        }

        /// <summary>
        /// Sofern diese Lizenz-Komponente von der Anzahl der Benutzer beeinflusst wird, wird hier die Anzahl
        /// lizensierter Benutzer (concurrent Users) zurück gegeben.
        /// </summary>
        /// <remarks>
        /// Mehr als nur den Wert als "Gültigkeit" anzusehen, ist falsch. Insbesonders sollte man nicht einfach einen Alert in der Applikation ausgeben,
        /// wenn der Wert 0 ist. Es ist gut möglich, dass die Lizenz noch eine "gültige" Anzahl Benutzer hatte bevor die Gültigkeit zu Ende ging.
        /// </remarks>
        public int NumberOfUsers
        {
            // A value of 0 also results when the count was never assigned, so 0 alone does not
            // tell whether users were ever licensed.
            get { return _numberOfUsers; }
            internal set { _numberOfUsers = value; }
        }

        /// <summary>
        /// Die Edition des Produktes, das diese Komponente repräsentiert (sofern zutreffend).
        /// </summary>
        public string Edition
        {
            get { return _edition; }
            internal set { _edition = value; }
        }

        /// <summary>
        /// NoInlining keeps the constructor a separate method call at runtime instead of letting
        /// the JIT fold it into callers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public LicenseComponent()
		{
		}

	}
}
