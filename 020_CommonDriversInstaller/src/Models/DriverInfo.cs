/*
 * Holds one driver's parsed fields; DateAndVersion keeps the raw text from which Date and Version
 * were parsed.
 */
using System;

namespace Common.Drivers.Installer.Models
{
    public class DriverInfo
    {
        public string PublishedInfName { get; set; }
        public string Provider { get; set; }
        public string ClassName { get; set; }
        public string DateAndVersion { get; set; }
        public DateTime Date { get; set; }
        public Version Version { get; set; }
        public string Signer { get; set; }
    }
}
