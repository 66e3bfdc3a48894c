using Communication.Connectivity;
using Communication.DataSource.Modbus;
using System.Text.RegularExpressions;

namespace Communication.DataSource
{
    /// <summary>
    /// Hilfsfunktionen für Datenquellen.
    /// </summary>
    public static class DataSourceExtensions
    {

        /// <summary>
        /// Führt einen regulären Ausdruck aus, um die gewünschten Datenquellenuids zu identifizieren
        /// </summary>
        private static readonly Regex uidRegex = new Regex(@"([^\s]+)-(\d{1,3})");
        /// <summary>
        /// Terminal uids have the form sensorUid-T-guid; the first group is the sensor uid.
        /// </summary>
        private static readonly Regex oldTerminalUidRegex = new Regex(@"([^\s]+)-T-([^\s]+)");

        /// <summary>
        /// Erzeugt aus Port und Adresse eine eindeutige Quell-Datenquellenuid.
        /// </summary>
        public static string FormatIdOfDataSource(byte address, string basePort)
        {
            // Port and address joined by a hyphen, e.g. port COM3 and address 5 give "COM3-5".
            return $"{basePort}-{address}";
        }

        /// <summary>
        /// Liest die Adresse aus einer Datenquellenuid.
        /// </summary>
        public static bool ParseAddressFromUid(this string uid, out byte address)
        {
            // The second group holds one to three digits; values above 255 like "COM3-300" fail
            // byte.TryParse, and a uid without a match yields an empty string and returns false.
            return byte.TryParse(uidRegex.Match(uid).Groups[2].ToString(), out address);
        }

        /// <summary>
        /// Erzeugt aus einer Geräte-Uid den Nullmodemport.
        /// </summary>
        public static bool ParseSourceFromUid(this string uid, out string source)
        {
            var match = uidRegex.Match(uid);
            // For "COM3-5" the first group is "COM3"; with no match it is empty and false is
            // returned.
            source = match.Groups[1].ToString();
            return (!string.IsNullOrEmpty(source));
        }

        /// <summary>
        /// Erstellt die Uid der Quelle (Sensor) für den Terminal uid
        /// </summary>
        /// <param name="sensorUid">Uid des zugehörigen Sensors</param>
        /// <param name="terminalId">Element-UId des Terminals</param>
        /// <returns></returns>
        public static string CreateTerminalUid(string sensorUid, System.Guid terminalId)
        {
            // Builds sensorUid-T-guid, the form read back by TryParseSensorUidFromTerminalUid.
            return $"{sensorUid}-T-{terminalId}";
        }

        // NOTE: This is for backwards compatibility with mes 4.5.1 and 4.6
        public static bool TryParseSensorUidFromTerminalUid(string terminalUid, ref string sensorUid)
        {
            var match = oldTerminalUidRegex.Match(terminalUid);
            if (!match.Success || match.Groups.Count < 2)
                return false;

            // sensorUid is left unchanged when there is no match, which is why it is passed by
            // ref.
            sensorUid = match.Groups[1].ToString();
            return true;
        }
    }
}
