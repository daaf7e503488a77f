/*
 * Lists one event log file with its display name, its full path and the date used to sort logs
 * newest first.
 */
using System;

namespace RendaTo.Model
{
    public class AvaliableEventLogs
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public DateTime LogDate { get; set; }

        public AvaliableEventLogs(string name, string path, DateTime logDate)
        {
            this.Name = name;
            this.Path = path;
            this.LogDate = logDate;
        }
    }
}
