/*
 * Finds, reads and filters the XML event logs kept in an Eventlogs folder. GetEventlogs lists the
 * log files, newest first. GetEventlog deserializes one chosen file into Event objects, and
 * IncludeEntryBasedOnType narrows that list by severity. The methods share no state, so they can
 * be called in any order, and each one builds a new list.
 */
using System;
using System.Collections.Generic;
using RendaTo.Model;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

namespace RendaTo.Control
{
    public class EventLogController
    {
        /// <summary>
        /// Returns an empty list when the path is blank or missing. It also returns an empty list
        /// when the XML cannot be read, after offering to open the containing folder.
        /// </summary>
        public List<Event> GetEventlog(string filePath)
        {
            var events = new List<Event>();
            if (!string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath))
            {
                Events eventsModel;
                var serializer = new XmlSerializer(typeof(Events));
                try
                {
                    using (var fileStream = new FileStream(filePath, FileMode.Open))
                    {
                        // XmlSerializer reports malformed XML, or values that don't fit Event's
                        // typed attributes, as InvalidOperationException. That is the only
                        // exception caught below; I/O errors reach the caller.
                        eventsModel = (Events) serializer.Deserialize(fileStream);
                    }

                    events = eventsModel.Event;
                }
                catch (InvalidOperationException)
                {
                    if (MessageBox.Show("Unable to read Eventlog, Do you want to check it manually", "Error", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        System.Diagnostics.Process.Start(Path.GetDirectoryName(filePath));
                    }
                }
            }

            return events;
        }

        /// <summary>
        /// Keeps an entry only if the flag for its type is set, for Error, Warning or Information.
        /// Matching is case-sensitive, and any other Type, including null or "error", is always
        /// kept. The input list is not changed.
        /// </summary>
        public List<Event> IncludeEntryBasedOnType(List<Event> events, bool showWarning, bool showInformation, bool showError )
        {
            List<Event> addEvents = new List<Event>();
            foreach (Event eventEntry in events)
            {
                switch (eventEntry.Type)
                {
                    case "Error":
                        if (showError)
                            addEvents.Add(eventEntry);
                        break;
                    case "Warning":
                        if (showWarning)
                            addEvents.Add(eventEntry);
                        break;
                    case "Information":
                        if (showInformation)
                            addEvents.Add(eventEntry);
                        break;
                    default:
                        addEvents.Add(eventEntry);
                        break;
                }
            }

            return addEvents;
        }

        public List<AvaliableEventLogs> GetEventlogs(string folderpath)
        {
            var avaliableEventLogs = new List<AvaliableEventLogs>();
            string eventLogFolder = folderpath + @"\Eventlogs";

            if (Directory.Exists(eventLogFolder))
            {
                string[] filePaths = Directory.GetFiles(eventLogFolder);

                foreach (string filePath in filePaths)
                {
                    if (!File.Exists(filePath))
                    {
                        continue;
                    }

                    string fileName = Path.GetFileNameWithoutExtension(filePath);

                    // A file named Eventlog, with any extension, is the live log. Dating it
                    // DateTime.Now puts it ahead of the archived logs in the final sort.
                    if (fileName == "Eventlog")
                    {
                        avaliableEventLogs.Add(new AvaliableEventLogs("Current", filePath, DateTime.Now));
                    }
                    else
                    {
                        // Archived logs need a stamp of eight, six and three digits joined by
                        // dashes, read as yyyyMMdd-HHmmss-fff. \b needs a non-word character or
                        // the edge of the name on each side, so a stamp that follows an underscore
                        // is not found. Files without a valid stamp are skipped.
                        Regex regex = new Regex(@"\b\d{8}-\d{6}-\d{3}\b");

                        if (fileName != null)
                        {
                            MatchCollection timestampMatches = regex.Matches(fileName);

                            // Only the first stamp counts. Digits that form an impossible date,
                            // such as month 13, fail parsing and the file is skipped.
                            if (timestampMatches.Count > 0 && DateTime.TryParseExact(timestampMatches[0].Value, "yyyyMMdd-HHmmss-fff", null, DateTimeStyles.None, out DateTime result))
                            {
                                avaliableEventLogs.Add(new AvaliableEventLogs(fileName, filePath, result));
                            }
                        }
                    }
                }
            }

            return avaliableEventLogs.OrderByDescending(x => x.LogDate).ToList();
        }
    }
}
