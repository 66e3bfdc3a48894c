using System;
using System.Collections.Generic;
using System.Linq;
using Bat2.Module.Builders;
using Bat2.Module.Connection;
using Bat2.Module.Model;
using Bat2.Module.Model.Enums;
using SpanDex;
using Xunit;

namespace Syvilin.Tests
{
    /// <summary>
    /// Round trips of the module configuration image and parsing of a raw flash image, with every
    /// value set through the builders so their range checks run as well.
    /// </summary>
    public class Bat2ModuleTests
    {
        // One daily record on the module: a 211-byte archive followed by 1801 three-byte samples.
        private const int DayRecordSize = 211 + 1801 * 3;

        /// <summary>
        /// The writer is sized for this version's section and must stop exactly at that size. A
        /// layout that writes one byte too many or too few fails here, before any field is
        /// compared.
        /// </summary>
        private static byte[] Write(ConfigSection section, ConfigVersion version)
        {
            var writer = new SpanWriter(ConfigSection.Size((ushort)version));
            ConfigSection.Write(section, ref writer);
            Assert.Equal(ConfigSection.Size((ushort)version), writer.Cursor);
            return writer.ToArray();
        }

        /// <summary>
        /// Tests that add this flock expect the name trimmed to "Hens A", the null start hour
        /// stored as Constants.EmptyValue, and the flock stored at index 3.
        /// </summary>
        private static void AddFlock(IConfigBuilder builder) =>
            builder.SetFlock(f =>
            {
                f.SetName("  Hens A ");
                f.SetUseCurves(true);
                f.SetWeightTime(null, 20);
                f.SetGrowthCurve(new Dictionary<ushort, ushort> { [1] = 42, [7] = 180 });
            }, 3);

        [Theory]
        [InlineData(ConfigVersion.v11x)]
        [InlineData(ConfigVersion.v16x)]
        public void ConfigSectionRoundTripsThroughItsWriter(ConfigVersion version)
        {
            var builder = new ConfigBuilder(version);
            builder.SetHwVersion(HwVersion.DacsLw1);
            builder.SetFilter(20);
            builder.SetStabilizationRange(2.5f);
            // Only the male margins change. The female ones keep their defaults, which the margin
            // check below expects as 30 above and 20 below.
            builder.SetMarginMale(40, 15);
            builder.SetRs485Speed(Speed.S19200);
            builder.SetRs485ReplyDelay(1234);
            builder.SetWeightCorrection(1.5f, 10, 20);
            AddFlock(builder);

            var bytes = Write(builder.Get(), version);
            var read = ConfigSection.Read(bytes, (ushort)version);

            var config = read.Config;
            Assert.Equal(builder.Get().Config.Version, config.Version);
            Assert.Equal(HwVersion.DacsLw1, config.HwVersion);
            Assert.Equal(20, config.Filter);
            Assert.Equal(2.5, config.StabilizationRange, 3);
            // MarginAbove comes first, then MarginBelow, each with the female entry first: { 30,
            // 40 } then { 20, 15 }.
            Assert.Equal(new byte[] { 30, 40, 20, 15 }, config.MarginAbove.Concat(config.MarginBelow));
            Assert.Equal(Speed.S19200, config.Rs485.Speed);
            Assert.Equal(1234, config.Rs485.ReplyDelay);
            Assert.Equal(20, config.WeightCorrection.Day2);
            Assert.Equal(1.5, config.WeightCorrection.Correction, 3);
            // The checksum is the low byte of the sum of every config byte before it. A sum of 600
            // would be stored as 88.
            Assert.Equal((byte)bytes.Take(Config.Size((ushort)version) - 1).Sum(b => b), config.Checksum);
            var flock = read.Flocks[3];
            Assert.Equal(3, flock.Header.Number);
            Assert.Equal("Hens A", flock.Header.Name);
            Assert.Equal(new byte[] { Constants.EmptyValue, 20 }, new[] { flock.Header.WeighFrom, flock.Header.WeighTill });
            // Curve points stay in day order, so index 1 holds the day 7 point.
            Assert.Equal(180, flock.GrowthCurve[1].Weight);
        }

        [Fact]
        public void GsmSettingsOf15xLayoutRoundTrip()
        {
            var builder = ConfigBuilder.Create15x();
            // The seconds of the send time are dropped; only hour 18 and minute 45 are kept.
            builder.SetGsmSendMidnight(true, 7, 30, 14, new DateTime(2020, 1, 1, 18, 45, 10));
            // The empty entry is dropped and the spaces trimmed before the five-number limit
            // applies, so these six entries give five numbers.
            builder.SetGsmNumbers(new[] { " 420111 ", "", "420222", "420333", "420444", "420555" });

            var gsm = ConfigSection.Read(Write(builder.Get(), ConfigVersion.v15x), (ushort)ConfigVersion.v15x).Config.Gsm;

            Assert.Equal(new byte[] { 1, 7, 14, 18, 45 },
                new[] { gsm.SendMidnight, gsm.PeriodMidnight1, gsm.PeriodMidnight2, gsm.MidnightSendHour, gsm.MidnightSendMin });
            Assert.Equal(30, gsm.DayMidnight1);
            Assert.Equal(5, gsm.NumberCount);
            Assert.Equal(new[] { "420111", "420222", "420333", "420444", "420555" }, gsm.Numbers);
        }

        [Fact]
        public void GsmNumbersAboveFiveAreRejectedAndNullClearsThem()
        {
            var builder = ConfigBuilder.Create16x();
            builder.SetGsmNumbers(new[] { "1", "2" });

            // The rejected call leaves the two numbers set before it.
            Assert.Throws<ArgumentOutOfRangeException>(() => builder.SetGsmNumbers(new[] { "1", "2", "3", "4", "5", "6" }));
            Assert.Equal(2, builder.Get().Config.Gsm.NumberCount);
            // Null clears the list instead of throwing.
            builder.SetGsmNumbers(null);
            Assert.Equal(0, builder.Get().Config.Gsm.NumberCount);
            Assert.Empty(builder.Get().Config.Gsm.Numbers);
        }

        [Fact]
        public void ConfigBuilderRejectsOutOfRangeValuesAndKeepsEarlierOnes()
        {
            // These three values must survive every rejected call below.
            var builder = ConfigBuilder.Create16x();
            builder.SetHistogramRange(10);
            builder.SetUniformityRange(49);
            builder.SetWeightCorrection(1.5f, 10, 20);

            Assert.Throws<ArgumentOutOfRangeException>(() => builder.SetHistogramRange(101));
            Assert.Throws<ArgumentOutOfRangeException>(() => builder.SetUniformityRange(0));
            Assert.Throws<ArgumentOutOfRangeException>(() => builder.SetFilter(41));
            Assert.Throws<ArgumentOutOfRangeException>(() => builder.SetStabilizationTime(1));
            Assert.Throws<ArgumentOutOfRangeException>(() => builder.SetStabilizationRange(25.1f));
            Assert.Throws<ArgumentOutOfRangeException>(() => builder.SetRs485ReplyDelay(10000));
            Assert.Throws<ArgumentOutOfRangeException>(() => builder.SetMargin(40, 100));
            // A second period of 0 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => builder.SetGsmSendMidnight(true, 7, 30, 0, DateTime.Now));
            // A first day of 1000 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => builder.SetGsmSendMidnight(true, 7, 1000, 14, DateTime.Now));
            // Assert.Throws matches the exact type, so equal days must throw a plain
            // ArgumentException, not the out-of-range subtype.
            Assert.Throws<ArgumentException>(() => builder.SetWeightCorrection(1.5f, 20, 20));
            // Flock number 10 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => builder.SetFlock(f => { }, 10));

            var config = builder.Get().Config;
            Assert.Equal(10, config.HistogramRange);
            Assert.Equal(49, config.UniformityRange);
            // The rejected SetMargin left the female margin at its default.
            Assert.Equal(Config.DefaultMarginAbove, config.MarginAbove[Constants.FemaleIndex]);
            // No SetGsmSendMidnight call succeeded, so the second period is still 0.
            Assert.Equal(0, config.Gsm.PeriodMidnight2);
            Assert.Equal(10, config.WeightCorrection.Day1);
            // config was taken before this call and still sees the reset, so Get() hands out the
            // builder's own Config, not a copy.
            builder.SetWeightCorrection(0f, 50, 10); // a zero correction resets and ignores the days
            Assert.Equal(0, config.WeightCorrection.Day1);
        }

        [Fact]
        public void FlockBuilderRejectsLongNamesBadHoursAndBadCurves()
        {
            var flock = new FlockBuilder();
            // Eight characters after trimming are accepted; the nine in the next call are not.
            flock.SetName("  Barn1234  ");

            Assert.Throws<ArgumentOutOfRangeException>(() => flock.SetName("Barn12345"));
            // Hour 24 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => flock.SetWeightTime(24, null));
            // A weight of 29 is rejected, while the 42 and 180 in AddFlock are accepted.
            Assert.Throws<ArgumentOutOfRangeException>(() => flock.SetGrowthCurve(new Dictionary<ushort, ushort> { [1] = 29 }));
            Assert.Throws<ArgumentOutOfRangeException>(() => flock.SetGrowthCurve(new Dictionary<ushort, ushort> { [1000] = 40 }));
            // Days 0 to 30 make 31 points, one more than allowed.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                flock.SetGrowthCurve(Enumerable.Range(0, 31).ToDictionary(d => (ushort)d, d => (ushort)100)));
            Assert.Equal("Barn1234", flock.Get().Header.Name);
        }

        [Fact]
        public void ParseRawDataReadsConfigAndDailyArchivesFromFullImageOnly()
        {
            var builder = ConfigBuilder.Create16x();
            builder.SetFilter(20);
            AddFlock(builder);
            // A 2 MiB image. ParseRawData returns null for the 1 MiB image at the end.
            var image = new byte[2 * 1024 * 1024];
            Write(builder.Get(), ConfigVersion.v16x).CopyTo(image, 0);
            PutArchive(image, 0, 1, 1500f, 3);
            // Slot 370 starts 370 * 5614 = 2,077,180 bytes past Constants.ArchiveBase, which a 1
            // MiB image could not hold.
            PutArchive(image, 370, 371, 0f, 0);

            var flash = FlashManager.ParseRawData(image);

            Assert.Equal(20, flash.ConfigSection.Config.Filter);
            Assert.Equal("Hens A", flash.ConfigSection.Flocks[3].Header.Name);
            var days = flash.GetArchiveDailyInfos();
            // Every slot from 0 to 370 is returned, indexed by slot, including the zeroed slots
            // between and the last one with zero statistics.
            Assert.Equal(371, days.Length);
            Assert.Equal(1, days[0].Archive.DayNumber);
            Assert.Equal(1500f, days[0].Archive.Stat[0].XSuma);
            Assert.Equal(3, days[0].Archive.Stat[0].Count);
            Assert.Equal(371, days[370].Archive.DayNumber);
            Assert.Null(FlashManager.ParseRawData(new byte[image.Length / 2]));
        }

        // Day number, then a 6-byte date, then the first statistic: big-endian float sum, float sum of
        // squares and a 16-bit count.
        private static void PutArchive(byte[] image, int day, ushort dayNumber, float xSum, ushort count)
        {
            int at = Constants.ArchiveBase + day * DayRecordSize;
            // Day 371 is written as 0x01, 0x73.
            image[at] = (byte)(dayNumber >> 8);
            image[at + 1] = (byte)dayNumber;
            var sum = BitConverter.GetBytes(xSum);
            // BitConverter gives host byte order; reversing it gives the big-endian float on a
            // little-endian host.
            Array.Reverse(sum);
            sum.CopyTo(image, at + 8);
            // Bytes 12 to 15, the sum of squares, stay zero.
            image[at + 16] = (byte)(count >> 8);
            image[at + 17] = (byte)count;
        }
    }
}
