/*
 * Turns text made of blocks of "label : value" lines into DriverInfo objects. Parse(string)
 * collects the values of each block and hands them to ParseDriverInfo. ParseDriverInfo maps the
 * first five values by position, keeps only drivers whose provider the subclass's CheckProvider
 * accepts, and splits the date/version value through ParseDateVersion and CreateVersion.
 * Subclasses supply that filter and the other Parse overload, whose result type they choose.
 */
using Common.Drivers.Installer.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Common.Drivers.Installer
{
    public abstract class CommonPnPutilParser
    {
        public abstract object Parse(IEnumerable<DriverInfo> drivers);

        protected abstract bool CheckProvider(string provider);

        public IEnumerable<DriverInfo> Parse(string data)
        {
            List<DriverInfo> drivers = new();

            using (StringReader strreader = new(data))
            {
                string line = string.Empty;
                List<string> items = new();
                // Each "label : value" line adds one field; any other line, blank lines included,
                // ends the current block and flushes it; a block at the very end of the text is
                // flushed after the loop.
                while ((line = strreader.ReadLine()) != null)
                {
                    // The line is split on every colon, so a value that itself holds a colon gives
                    // more than two parts and ends the block like a separator line.
                    var columns = line.Split(':');
                    if (columns.Length == 2)
                    {
                        // Labels are dropped and only the trimmed values are kept, so
                        // ParseDriverInfo relies purely on field order.
                        items.Add(columns[1].Trim());
                        continue;
                    }

                    if (ParseDriverInfo(items, out DriverInfo info))
                    {
                        drivers.Add(info);
                    }

                    items.Clear();
                }

                if (ParseDriverInfo(items, out DriverInfo lastInfo))
                {
                    drivers.Add(lastInfo);
                }
            }

            return drivers;
        }

        protected bool ParseDriverInfo(IEnumerable<string> items, out DriverInfo info)
        {
            info = default(DriverInfo);

            // Blocks with fewer than five values are rejected, such as an empty block left by
            // consecutive separator lines; values past the fifth are ignored.
            if (!items.Any() || items.Count() < 5)
            {
                return false;
            }

            // 0 Published Name    : oem84.inf
            // 1 Provider          : <provider name>
            // 2 Class             : AudioVideo
            // 3 Date/version      : 06/11/2020 3.4.0.210
            // 4 Signer            : <signer name>

            string provider = items.ElementAt(1);
            if (!CheckProvider(provider))
            {
                return false;
            }

            string classname = items.ElementAt(2);
            string dateversion = items.ElementAt(3);
            // Malformed date/version text throws here and is not caught, so the exception leaves
            // Parse(string) and aborts the whole parse.
            ParseDateVersion(dateversion, out DateTime date, out Version version);

            info = new DriverInfo()
            {
                PublishedInfName = items.ElementAt(0),
                Provider = provider,
                ClassName = classname,
                DateAndVersion = dateversion,
                Date = date,
                Version = version,
                Signer = items.ElementAt(4)
            };

            return true;
        }

        protected static void ParseDateVersion(string input, out DateTime date, out Version version)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                throw new ArgumentNullException(nameof(input));
            }

            string[] dve = input.Split(' ');
            if (dve.Length != 2)
            {
                throw new ArgumentOutOfRangeException(nameof(input));
            }

            string[] datefmt = new string[] { "MM/dd/yyyy", "yyyy-MM-dd", "dd.MM.yyyy" };

            // The date is tried against all three formats with invariant culture; "06/11/2020"
            // matches MM/dd/yyyy, giving June 11.
            date = DateTime.ParseExact(dve[0], datefmt, CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
            version = CreateVersion(dve[1]);
        }

        private static Version CreateVersion(string version)
        {
            string[] versions = version.Split('.');
            int counter = versions.Length;

            int major = 0, minor = 0, build = 0, revision = 0;
            if (counter >= 1)
            {
                major = int.Parse(versions[0], CultureInfo.InvariantCulture);
            }
            if (counter >= 2)
            {
                minor = int.Parse(versions[1], CultureInfo.InvariantCulture);
            }
            if (counter >= 3)
            {
                build = int.Parse(versions[2], CultureInfo.InvariantCulture);
            }
            if (counter >= 4)
            {
                revision = int.Parse(versions[3], CultureInfo.InvariantCulture);
            }

            return new Version(major, minor, build, revision);
        }
    }
}
