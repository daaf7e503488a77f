/*
 * Appends entries to an XML event log under the user folder, with one lock around each write. Each
 * call loads the whole file and archives it if it is unreadable or its root is not Events. It then
 * creates the root if needed, appends one Event and saves the whole file again. Attribute values
 * come from Addon through Try, so an entry is still written when those lookups fail.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using SBO.AddonLogic;

namespace SBO.Logging
{
    /// <summary>
    /// Writes the add-on's event log &lt;user folder&gt;\Eventlogs\Eventlog.xml in the format RendaTo reads:
    /// &lt;Events LogName&gt; with one &lt;Event User Database Category EventId Source Type Date Time&gt;&lt;Message/&gt; per entry.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Serialises the load, append and save steps, so that two writers in this process do not
        /// overwrite each other's entries.
        /// </summary>
        private static readonly object Sync = new object();

        /// <summary>
        /// Appends one entry; a log that is no longer readable is first archived as Eventlog-yyyyMMdd-HHmmss-fff.xml.
        /// Never throws: callers log from catch blocks.
        /// </summary>
        public static void WriteDefaultLogEntry(string message, LogEntryType type = LogEntryType.Information)
        {
            try
            {
                lock (Sync)
                {
                    var productIdentifier = Try(() => Addon.AddonData.ProductIdentifier, "SBO");
                    var folder = AddonData.GetUserFolder(productIdentifier) + "\\Eventlogs";
                    var file = folder + "\\Eventlog.xml";
                    Directory.CreateDirectory(folder);

                    var doc = new XmlDocument();
                    // The archive name carries the current time down to the millisecond, so
                    // earlier archives are kept rather than overwritten.
                    if (File.Exists(file) && !TryLoad(doc, file))
                    {
                        File.Move(file, folder + "\\Eventlog-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff", CultureInfo.InvariantCulture) + ".xml");
                        doc = new XmlDocument();
                    }

                    // Reached for a new file or right after archiving; LogName takes the product
                    // identifier.
                    if (doc.DocumentElement == null)
                    {
                        doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
                        var root = doc.AppendChild(doc.CreateElement("Events"));
                        ((XmlElement) root).SetAttribute("LogName", productIdentifier);
                    }

                    var now = DateTime.Now;
                    var entry = doc.CreateElement("Event");
                    entry.SetAttribute("User", Try(() => Addon.CurrentUsername, Environment.UserName));
                    entry.SetAttribute("Database", Try(() => Addon.CurrentDatabaseName, ""));
                    entry.SetAttribute("Category", "0");
                    entry.SetAttribute("EventId", "0");
                    entry.SetAttribute("Source", Try(() => Addon.AddonData.AddonHumanName, productIdentifier));
                    entry.SetAttribute("Type", type.ToString());
                    // XmlConvert and the invariant culture keep Date and Time independent of the
                    // user's regional settings.
                    entry.SetAttribute("Date", XmlConvert.ToString(now, XmlDateTimeSerializationMode.Local));
                    entry.SetAttribute("Time", now.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
                    entry.AppendChild(doc.CreateElement("Message")).InnerText = message ?? "";
                    doc.DocumentElement.AppendChild(entry);
                    doc.Save(file);
                }
            }
            catch (Exception)
            {
                // Logging must never take the caller down.
            }
        }

        private static bool TryLoad(XmlDocument doc, string file)
        {
            try
            {
                doc.Load(file);
                // A file that parses but has another root counts as unreadable too, so it is
                // archived rather than appended to. I/O errors end in the caller's catch, and no
                // entry is written.
                return doc.DocumentElement != null && doc.DocumentElement.Name == "Events";
            }
            catch (XmlException)
            {
                return false;
            }
        }

        private static string Try(Func<string> get, string fallback)
        {
            try
            {
                var value = get();
                // Empty counts as missing, e.g. an empty CurrentUsername falls back to the Windows
                // user name.
                return string.IsNullOrEmpty(value) ? fallback : value;
            }
            catch (Exception)
            {
                return fallback;
            }
        }
    }
}
