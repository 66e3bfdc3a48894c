using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Bat2Connect.Usb;
using Bat2Connect.Usb.Models;
using Xunit;

namespace Syvilin.Tests
{
    public class Bat2ConnectUsbTests : IDisposable
    {
        /// <summary>
        /// A folder suffix of this form is read as a serial number; any other, such as Barn3, as a
        /// scale name.
        /// </summary>
        private const string Serial = "X0000000000000000001";
        /// <summary>
        /// The stamp 2020_1_2_x_10_20_30 is read as 2020-01-02 10:20:30.
        /// </summary>
        private const string Records = "Records-2020_1_2_x_10_20_30.csv";
        private const string Header = "Date,Average,Uniformity,Gain,Cv,Sigma,Count,Day,Target";

        /// <summary>
        /// One good row, a bad date, a short row, another good row. Days counts all four, while
        /// only days 1 and 4 give statistics.
        /// </summary>
        private static readonly string[] RecordRows =
        {
            Header,
            "2020-01-03 00:00:00,1234.9,87.5,50,8.2,101.3,150,1,1200",
            "not-a-date,1300,85,60,8,104,147,2,1320",
            "2020-01-05 00:00:00,1400,84",
            "2020-01-06 00:00:00,1450,84,56,8.0,103,148,4,1460",
        };

        private readonly DirectoryInfo root = Directory.CreateDirectory(
            Path.Combine(Path.GetTempPath(), "bat2usb-" + Guid.NewGuid().ToString("N")));

        public void Dispose() => root.Delete(true);

        /// <summary>
        /// With no lines given, the full RecordRows are written.
        /// </summary>
        private DirectoryInfo Export(string name, string file = Records, params string[] lines)
        {
            var dir = root.CreateSubdirectory(name);
            File.WriteAllLines(Path.Combine(dir.FullName, file), lines.Length > 0 ? lines : RecordRows);
            return dir;
        }

        [Theory]
        [InlineData(Serial, Serial, "")]
        [InlineData("Barn3", "", "Barn3")]
        public void TryGetBat2ConnectInfoReadsExportFolderName(string id, string serial, string scaleName)
        {
            // 1600000000 Unix seconds is 2020-09-13 12:26:40 UTC.
            var dir = Export("EXPORT-1600000000-" + id);

            Assert.True(UsbReader.TryGetBat2ConnectInfo(dir, out var info));
            Assert.Equal(serial, info.SerialNumber);
            Assert.Equal(scaleName, info.ScaleName);
            Assert.Equal(new DateTimeOffset(2020, 9, 13, 12, 26, 40, TimeSpan.Zero), info.ExportTimeStamp);
            Assert.Equal(dir.FullName, info.FullName);
        }

        [Theory]
        [InlineData("EXPORT-1600000000", false)]
        [InlineData("EXPORT-soon-Barn3", false)]
        [InlineData("EXPORT-1600000000-Barn3", true)]
        public void TryGetBat2ConnectInfoRejectsBadNameOrEmptyRecords(string folder, bool headerOnly)
        {
            // A missing name part, a non-numeric stamp and a records file with only the header are
            // each refused, with info left null.
            var dir = headerOnly ? Export(folder, Records, Header) : Export(folder);

            Assert.False(UsbReader.TryGetBat2ConnectInfo(dir, out var info));
            Assert.Null(info);
        }

        [Fact]
        public void GetBat2ConnectInfoKeepsNewestExportOfEachSerial()
        {
            Export("EXPORT-1600000000-" + Serial);
            // 86400 seconds later: only this newer export of the same serial is kept.
            var newest = Export("EXPORT-1600086400-" + Serial);
            Export("EXPORT-1600000000-Barn3");
            // Not an EXPORT- folder, so it is ignored; Barn3 stays as its own entry with an empty
            // serial.
            Export("OTHER-1600000000-X0000000000000000002");

            var infos = new UsbReader(new FakeDrives(root)).GetBat2ConnectInfo(CancellationToken.None);

            Assert.Equal(2, infos.Count);
            var scale = infos.Single(i => i.SerialNumber == Serial);
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1600086400), scale.ExportTimeStamp);
            Assert.Equal(newest.FullName, scale.FullName);
            Assert.Equal("Barn3", infos.Single(i => i.SerialNumber == "").ScaleName);
        }

        [Fact]
        public void GetBat2ConnectFlocksInfoCountsDaysAndParsesFileStamp()
        {
            var dir = Export("EXPORT-1600000000-" + Serial);
            // Header only, so this file is left out of the flock list.
            File.WriteAllLines(Path.Combine(dir.FullName, "Records-2020_1_9_x_08_00_00.csv"), new[] { Header });
            // Header and one row, with no stamp in the name: Days is 1 and the start is
            // DateTime.MinValue.
            File.WriteAllLines(Path.Combine(dir.FullName, "Records-manual.csv"), RecordRows.Take(2));
            // Left out although it holds all rows; only the two names below are expected.
            File.WriteAllLines(Path.Combine(dir.FullName, "Records-a-b.csv"), RecordRows);

            var flocks = UsbReader.GetBat2ConnectFlocksInfo(new Bat2ConnectInfo { FullName = dir.FullName }, CancellationToken.None)
                .ToDictionary(f => Path.GetFileName(f.FullPath));

            // Dictionary key order is not guaranteed, so the keys are sorted ordinally before
            // comparing.
            Assert.Equal(new[] { Records, "Records-manual.csv" }, flocks.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Equal(4, flocks[Records].Days);
            Assert.Equal(new DateTime(2020, 1, 2, 10, 20, 30), flocks[Records].InitialTimeStamp);
            Assert.Equal(1, flocks["Records-manual.csv"].Days);
            Assert.Equal(DateTime.MinValue, flocks["Records-manual.csv"].InitialTimeStamp);
        }

        [Fact]
        public void GetBat2ConnectFlockFullDataSkipsMalformedRows()
        {
            var dir = Export("EXPORT-1600000000-" + Serial);
            // The events file shares the records file's stamp. Its second row has a non-numeric
            // weight and is dropped.
            File.WriteAllLines(Path.Combine(dir.FullName, Records.Replace("Records-", "Events-")), new[]
            {
                "Date,Weight,Flag,Platform,Sex",
                "2020-01-03 06:10:00,1210,0,0,0",
                "2020-01-03 06:11:00,heavy,0,0,0",
            });

            var data = UsbReader.GetBat2ConnectFlockFullData(Path.Combine(dir.FullName, Records), Serial, CancellationToken.None);

            Assert.Equal(Serial, data.SerialNumber);
            var platform = Assert.Single(data.Platforms);
            Assert.Equal(new ushort[] { 1, 4 }, platform.Statistics.Select(s => s.DayNumber));
            var day1 = platform.Statistics.First();
            Assert.Equal(new DateTime(2020, 1, 3), day1.DateOfTheDay);
            // 1234.9 is expected as 1234, but 87.5 as 88 and 101.3 as 101, so Average is not
            // converted like the others.
            Assert.Equal(new[] { 1234, 88, 150, 1200, 101 }, new[] { day1.Average, day1.Uniformity, day1.Count, day1.Target, day1.Sigma });
            Assert.Equal(8.2, day1.Cv, 3);
            var sample = Assert.Single(platform.Samples);
            Assert.Equal(1210, sample.Weight);
            Assert.Equal(new DateTime(2020, 1, 3, 6, 10, 0), sample.DateTime);
            // A whitespace path throws ArgumentNullException, not ArgumentException.
            Assert.Throws<ArgumentNullException>(() => UsbReader.GetBat2ConnectFlockFullData(" ", Serial, CancellationToken.None));
        }

        private class FakeDrives : IItemInfo
        {
            private readonly DirectoryInfo drive;

            public FakeDrives(DirectoryInfo drive) => this.drive = drive;

            /// <summary>
            /// The temp root is the only drive; folder lookup under it is the real ItemInfo's.
            /// </summary>
            public IEnumerable<DirectoryInfo> GetDriveRootFolders() => new[] { drive };

            public IEnumerable<DirectoryInfo> GetUsbDataFolder(DirectoryInfo parent) => new ItemInfo().GetUsbDataFolder(parent);
        }
    }
}
