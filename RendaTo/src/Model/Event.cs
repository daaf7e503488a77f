/*
 * Maps event log XML onto objects. An Events root holds a LogName and a list of Event entries,
 * whose fields are attributes and whose text is a Message element.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace RendaTo.Model
{
    public class Event
    {
        [XmlAttribute]
        public string User { get; set; }
        [XmlAttribute]
        public string Database { get; set; }
        [XmlAttribute]
        public int Category { get; set; }
        [XmlAttribute]
        public int EventId { get; set; }
        [XmlAttribute]
        public string Source { get; set; }
        [XmlAttribute]
        public string Type { get; set; }
        /// <summary>
        /// Must hold a value XmlSerializer can read as xs:dateTime. Otherwise deserialization fails
        /// and GetEventlog returns an empty list.
        /// </summary>
        [XmlAttribute]
        public DateTime Date { get; set; }
        [XmlAttribute]
        public string Time { get; set; }
        [XmlElement]
        public string Message { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public class Events
    {
        [XmlAttribute]
        public string LogName { get; set; }

        /// <summary>
        /// Entries are repeated Event elements placed directly inside the root, with no wrapping
        /// element.
        /// </summary>
        [XmlElement("Event")]
        public List<Event> Event { get; set; }

        public Events()
        {
            this.Event = new List<Event>();
        }
    }
}
