using System;
using System.Globalization;
using System.Linq;

namespace SBO.DI
{
    /// <summary>
    /// A time of day as SAP Business One stores it: an HHMM number (e.g. 930 = 09:30).
    /// </summary>
    public class B1Time
    {
        /// <summary>
        /// Parses four digits "HHMM"; callers pad shorter values with leading zeroes first.
        /// </summary>
        public B1Time(string hhmm)
        {
            if (hhmm == null || hhmm.Length != 4 || !hhmm.All(char.IsDigit))
            {
                throw new FormatException(string.Format("Not a time in the format HHMM: {0}", hhmm));
            }

            Hours = int.Parse(hhmm.Substring(0, 2), CultureInfo.InvariantCulture);
            Minutes = int.Parse(hhmm.Substring(2, 2), CultureInfo.InvariantCulture);
            if (Hours > 23 || Minutes > 59)
            {
                throw new FormatException(string.Format("Not a time of day: {0}", hhmm));
            }
        }

        public B1Time(int hours, int minutes)
        {
            Hours = hours;
            Minutes = minutes;
        }

        public int Hours { get; private set; }

        public int Minutes { get; private set; }
    }
}
