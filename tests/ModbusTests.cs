/*
 * Tests the Modbus master and the scale register reader against a simulated gateway on loopback.
 * Each test starts a Gateway in RTU or ASCII framing with one scale, points an EthernetSource at
 * its port and builds a master. Connected then gets the scale's reader. The tests write
 * configuration, flocks, weighing parameters or the clock, drive the simulated scale with Weigh,
 * and check what is read back. The helpers at the end build these objects and a standard broiler
 * flock with female and male curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Bat2ModbusScale;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Sample.Statistics;
using Syvilin.Bat.Modbus.Bat2Scale;
using Syvilin.Bat.Modbus.Bat2Scale.Registers;
using Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums;
using Syvilin.Bat.Modbus.Bat2Scale.Registers.Types;
using Syvilin.Bat.Modbus.Common;
using Syvilin.Bat.Modbus.Common.Connectivity;
using Syvilin.Bat.Modbus.Common.Parameters;
using Xunit;
using ScaleVersion = Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums.Version;

namespace Syvilin.Tests
{
    /// <summary>
    /// BAT2 scales on Modbus (033 through 034 and the NModbus stand-in) against the simulated gateway
    /// and scales of stubs/Bat2ModbusScale, started on 127.0.0.1 and a free port.
    /// </summary>
    public class ModbusTests
    {
        [Theory]
        [InlineData(PacketMode.RTU)]
        [InlineData(PacketMode.ASCII)]
        public void ConfigOfAV153ScaleIsReadAndWrittenAndOnlyItsAddressAnswers(PacketMode mode)
        {
            // The gateway holds only scale 3, named "1234", so address 4 must not answer.
            using (var gateway = StartGateway(mode, new Scale(3, "1234")))
            using (var source = Source(gateway))
            {
                var master = Master(source, mode);
                IBat2ModbusRegisterRw none = null;
                Assert.False(master.IsScaleConnected(4, ref none));
                var rw = Connected(master, 3);

                Assert.Equal(ScaleVersion.V153, rw.Configuration.Version);
                Assert.Equal("1234", rw.Configuration.ScaleName);
                Assert.Equal(WeightUnit.Kg, rw.Configuration.WeightUnit);
                Assert.Equal(12, rw.Configuration.SavingParameters.Filter);
                Assert.Equal(3.0, (double)rw.Configuration.SavingParameters.StabilizationRange);
                Assert.Equal(30.0, (double)rw.Configuration.SavingParameters.MarginBelowMales);
                Assert.Equal(JumpMode.Both, rw.Configuration.SavingParameters.JumpMode);
                Assert.Equal(40.0, (double)rw.Configuration.StatisticParameters.HistogramRange);

                // The changed values are written, and a fresh IsScaleConnected reads the
                // configuration back to prove they were stored.
                rw.Configuration.SavingParameters.Filter = 20;
                rw.Configuration.SavingParameters.MarginAboveFemales = (Percent)25.0;
                rw.Configuration.StatisticParameters.UniformityRange = (Percent)15.0;
                Assert.True(rw.WriteConfig());
                Assert.True(rw.WriteDeviceName("77"));
                var again = Connected(master, 3);
                Assert.Equal(20, again.Configuration.SavingParameters.Filter);
                Assert.Equal(25.0, (double)again.Configuration.SavingParameters.MarginAboveFemales);
                Assert.Equal(15.0, (double)again.Configuration.StatisticParameters.UniformityRange);
                Assert.Equal("77", again.Configuration.ScaleName);
            }
        }

        [Fact]
        public void FlockWithCurvesIsWrittenAndReadBackInPacketsOf61Registers()
        {
            using (var gateway = StartGateway(PacketMode.RTU, new Scale(1)))
            using (var source = Source(gateway))
            {
                // The cast reaches the concrete reader for its raw register capture.
                var rw = (Bat2ModbusRegisterRw)Connected(Master(source, PacketMode.RTU), 1);
                Assert.True(rw.WriteFlock(Broilers()));

                // The flock block is 129 registers (1001-1129): more than one Modbus read may hold.
                rw.SaveRawRegisterData = true;
                // With 61 registers per packet, the 129-register block takes three reads of 61, 61
                // and 7.
                Assert.True(rw.ReadFlock(0));
                Assert.True(rw.ReadFlock(2));
                Assert.Equal(129, rw.RawRegisterdata.Count);
                var flock = rw.GetFlocks()[2];
                Assert.Equal("BROILER", flock.Title);
                Assert.Equal((ushort)1, flock.UseBothGenders);
                Assert.Equal((byte)18, flock.WeighTillHour);
                Assert.Equal(new[] { "1:40", "7:180", "14:450" }, Points(flock.GetFemaleCurve()));
                Assert.Equal(new[] { "1:45", "7:200" }, Points(flock.GetMaleCurve()));
                // IsChanged is false because the flock read back matches a freshly built Broilers
                // flock.
                Assert.False(flock.IsChanged(Broilers()));
                // Flock 0 was never written and reads back with an empty title.
                Assert.Equal("", rw.GetFlocks()[0].Title);
            }
        }

        [Fact]
        public void WeighingIsStartedPausedAndStoppedAndADelayedStartWaits()
        {
            using (var gateway = StartGateway(PacketMode.RTU, new Scale(1)))
            using (var source = Source(gateway))
            {
                var rw = Connected(Master(source, PacketMode.RTU), 1);
                var flock = Broilers();
                Assert.True(rw.WriteFlock(flock));
                // A flock has been written but weighing was never started, so the status is still
                // STOPPED.
                Assert.Equal(WeighingStatus.STOPPED, rw.GetWeighingStatus());
                Assert.True(rw.WriteWeighingParams(flock, new WeighingParameters { InitialDayNumber = 5 }));
                Assert.True(rw.Start());
                Assert.Equal(WeighingStatus.STARTED, rw.GetWeighingStatus());
                Assert.True(rw.Pause());
                Assert.Equal(WeighingStatus.PAUSED, rw.GetWeighingStatus());
                Assert.True(rw.Unpause());
                Assert.Equal(WeighingStatus.STARTED, rw.GetWeighingStatus());
                var weighing = rw.ReadWeighingParameters();
                // UseFlock 1 and flock number 2 come from the Broilers flock, and 5 from
                // InitialDayNumber.
                Assert.Equal(new ushort[] { 1, 2, 5 }, new[] { weighing.UseFlock, weighing.FlockNumber, weighing.WeighingParameters.InitialDayNumber });
                Assert.True(rw.Stop());
                Assert.Equal(WeighingStatus.STOPPED, rw.GetWeighingStatus());

                var tomorrow = DateTime.Now.AddDays(1);
                // A delayed start tomorrow makes Start give WAITING, and with no day weighed yet
                // ReadAllStatistics is empty.
                Assert.True(rw.WriteWeighingParams(flock, new WeighingParameters { DelayedStart = tomorrow }));
                Assert.True(rw.Start());
                Assert.Equal(WeighingStatus.WAITING, rw.GetWeighingStatus());
                Assert.Empty(rw.ReadAllStatistics());
            }
        }

        [Fact]
        public void ClockAndTodaysAndAllStatisticsWithHistogramAreRead()
        {
            using (var gateway = StartGateway(PacketMode.ASCII, new Scale(1)))
            using (var source = Source(gateway))
            {
                var rw = Connected(Master(source, PacketMode.ASCII), 1);
                // A day that the month or year held before lacks.
                Assert.True(rw.WriteDateTime(29, 2, 2024, 10, 30));
                Assert.True(rw.ReadDateTime());
                Assert.Equal(new DateTime(2024, 2, 29, 10, 30, 0), rw.CurrentDateTime);
                Assert.True(rw.WriteDateTime(31, 3, 2024, 10, 30));
                Assert.True(rw.ReadDateTime());
                Assert.Equal(new DateTime(2024, 3, 31, 10, 30, 0), rw.CurrentDateTime);
                Assert.True(rw.WriteDateTime(2, 6, 2024, 10, 30));
                Assert.True(rw.ReadDateTime());
                Assert.Equal(new DateTime(2024, 6, 2, 10, 30, 0), rw.CurrentDateTime);

                var flock = Broilers();
                Assert.True(rw.WriteFlock(flock));
                Assert.True(rw.WriteWeighingParams(flock, new WeighingParameters { InitialDayNumber = 5 }));
                Assert.True(rw.Start());
                var scale = gateway[1];
                // The first day, the 31st, is read after today's statistics, in June.
                var today = new DateTime(2024, 6, 2, 9, 0, 0);
                // Two days before today, one female of 1500 g and one male of 1700 g are weighed;
                // with initial day 5, that day is May 31.
                scale.Weigh(1500, false, today.AddDays(-2));
                scale.Weigh(1700, true, today.AddDays(-2));
                foreach (var grams in new[] { 1700, 2000, 2300 })
                {
                    scale.Weigh(grams, false, today);
                }

                scale.Weigh(2400, true, today);
                scale.Weigh(2600, true, today);

                Assert.True(rw.ReadTodayStatistics());
                var statistics = rw.Statistics;
                // Day 7 follows from initial day 5 two days earlier: May 31 is day 5, June 1 day
                // 6, June 2 day 7.
                Assert.Equal(7, statistics.DayNumber);
                Assert.Equal(today.Date, statistics.TimeStamp.Date);
                var females = statistics.FemaleData;
                // Females 1700, 2000 and 2300 average 2.0 kg. Sigma with n-1 is
                // sqrt((300²+300²)/2) = 300 g, so 0.3, and 1 of 3 gives uniformity 33. LastAverage
                // 1.5 comes from day 5, and target 0.18 is the day 7 curve point of 180 g.
                Assert.Equal(new object[] { 3, 2.0f, 0.3f, 33, 1.5f, 0.18f }, new object[] { females.Count, females.Average, (float)Math.Round(females.Sigma, 3), females.Uniformity, females.LastAverage, females.Target });
                // The gain is 2.0 minus the last average of 1.5.
                Assert.Equal(0.5f, females.Gain, 3);
                Assert.Equal(2.0f, females.Histogram.Center);
                Assert.Equal(39, females.Histogram.Steps.Count);
                // 2000 g falls in the centre step 19, and 1700 and 2300 g lie 14 steps to either
                // side of it, in steps 5 and 33.
                Assert.Equal(new[] { 5, 19, 33 }, females.Histogram.Steps.Where(s => s.Value == 1).Select(s => s.Key));
                // Males 2400 and 2600 average 2.5, the previous average is the 1700 g male, and
                // the target is the 200 g curve point at day 7.
                Assert.Equal(new object[] { 2, 2.5f, 1.7f, 0.2f }, new object[] { statistics.MaleData.Count, statistics.MaleData.Average, statistics.MaleData.LastAverage, statistics.MaleData.Target });

                var all = rw.ReadAllStatistics().ToList();
                Assert.Equal(new[] { 5, 6, 7 }, all.Select(s => s.DayNumber));
                Assert.Equal(new[] { 31, 1, 2 }, all.Select(s => s.TimeStamp.Day));
                Assert.Equal(new[] { 1, 0, 3 }, all.Select(s => s.FemaleData.Count));
                // Day 6 had no birds, so both of its counts are 0.
                Assert.Equal(new[] { 1, 0, 2 }, all.Select(s => s.MaleData.Count));
            }
        }

        [Fact]
        public void AllStatisticsEndWhenADaysStatisticsCannotBeBuilt()
        {
            using (var gateway = StartGateway(PacketMode.RTU, new Scale(1)))
            using (var source = Source(gateway))
            {
                var rw = Connected(Master(source, PacketMode.RTU), 1);
                // The reader caches 10 flocks (0-9); a weighing with flock 10 leaves Statistics null.
                var flock = Broilers();
                flock.Number = 10;
                Assert.True(rw.WriteFlock(flock));
                Assert.True(rw.WriteWeighingParams(flock, new WeighingParameters()));
                Assert.True(rw.Start());

                // The single null shows that reading ends at the first day whose statistics cannot
                // be built.
                Assert.Equal(new StatisticSample[] { null }, rw.ReadAllStatistics());
            }
        }

        [Fact]
        public void LastBirdWeightsOfMalesAndFemalesComeFromTheNewestSampleSlots()
        {
            using (var gateway = StartGateway(PacketMode.RTU, new Scale(1)))
            using (var source = Source(gateway))
            {
                var rw = Connected(Master(source, PacketMode.RTU), 1);
                var flock = Broilers();
                Assert.True(rw.WriteFlock(flock));
                Assert.True(rw.WriteWeighingParams(flock, new WeighingParameters()));
                Assert.True(rw.Start());
                var scale = gateway[1];

                // 70000 g needs bit 16, held in the slot's upper register.
                scale.Weigh(70000, true, scale.Now.AddMinutes(-3));
                Assert.True(rw.ReadLastBirdWeights());
                var male = Assert.Single(rw.BirdWeights);
                Assert.Equal(new object[] { 70000.0, Sex.Male }, new object[] { male.Value, male.Sex });
                // The time stamp comes from the scale's record made three minutes ago, not from
                // the time of the read.
                Assert.InRange((DateTimeOffset.Now - male.TimeStamp).TotalMinutes, 2, 5);

                // The next bird takes the same slot (the newest comes first).
                scale.Weigh(1234, false);
                Assert.True(rw.ReadLastBirdWeights());
                var female = Assert.Single(rw.BirdWeights);
                Assert.Equal(new object[] { 1234.0, Sex.Female }, new object[] { female.Value, female.Sex });
                // A third read finds nothing new, so each stored weight is reported only once.
                Assert.True(rw.ReadLastBirdWeights());
                Assert.Empty(rw.BirdWeights);
            }
        }

        [Fact]
        public void ADroppedConnectionRaisesCommunicationCrashed()
        {
            using (var gateway = StartGateway(PacketMode.RTU, new Scale(1)))
            using (var source = Source(gateway))
            {
                var master = Master(source, PacketMode.RTU);
                var rw = Connected(master, 1);
                var crashed = 0;
                master.CommunicationCrashed += (s, e) => crashed++;

                gateway.DropConnections();
                // The loop stops at the first raise, so Equal(1) checks that one failed read
                // raises the event only once.
                for (var i = 0; i < 3 && crashed == 0; i++)
                {
                    Assert.False(rw.ReadConfig());
                }

                Assert.Equal(1, crashed);
            }
        }

        [Fact]
        public void DiscoveryFindsTheGateway()
        {
            using (var gateway = StartGateway(PacketMode.RTU, new Scale(1)))
            {
                var found = new List<IPEndPoint>();
                // The variable points discovery at the simulated gateway's discovery port; it is
                // cleared in finally so no other test sees it.
                Environment.SetEnvironmentVariable("SYVILIN_GATEWAY_DISCOVERY", $"127.0.0.1:{gateway.DiscoveryPort}");
                try
                {
                    ModbusEthernetGateway.Discover(found.Add);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("SYVILIN_GATEWAY_DISCOVERY", null);
                }

                // The reply names loopback port 10001, whatever port the gateway itself listens
                // on.
                Assert.Contains(new IPEndPoint(IPAddress.Loopback, 10001), found);
            }
        }

        /// <summary>
        /// RTU mode gives RTU framing and any other mode gives ASCII.
        /// </summary>
        private static Gateway StartGateway(PacketMode mode, params Scale[] scales) =>
            new Gateway(IPAddress.Loopback, 0, 0, mode == PacketMode.RTU ? Framing.Rtu : Framing.Ascii, scales);

        private static EthernetSource Source(Gateway gateway) => new EthernetSource { Address = "127.0.0.1", PortNumber = gateway.Port };

        /// <summary>
        /// The protocol matches the gateway's framing, with a 500 ms reply delay and one
        /// repetition.
        /// </summary>
        private static Bat2ModbusMaster Master(EthernetSource source, PacketMode mode) =>
            new Bat2ModbusMaster(source, new CommunicationParameters { ReplyDelay = 500, Repetitions = 1, Protocol = mode });

        /// <summary>
        /// Asserts that the scale answers and returns the reader that IsScaleConnected fills
        /// through ref.
        /// </summary>
        private static IBat2ModbusRegisterRw Connected(Bat2ModbusMaster master, byte address)
        {
            IBat2ModbusRegisterRw rw = null;
            Assert.True(master.IsScaleConnected(address, ref rw));
            return rw;
        }

        /// <summary>
        /// Flock 2 with curves and both genders: female points on days 1, 7 and 14 and male points
        /// on days 1 and 7. Every call returns a fresh instance, which IsChanged compares against.
        /// </summary>
        private static Flock Broilers()
        {
            var flock = new Flock { Number = 2, Title = "BROILER", UseCurves = 1, UseBothGenders = 1, WeighFromHour = 6, WeighTillHour = 18 };
            flock.SetFemaleCurve(new[] { Point(1, 40), Point(7, 180), Point(14, 450) });
            flock.SetMaleCurve(new[] { Point(1, 45), Point(7, 200) });
            return flock;
        }

        private static CurvePoint Point(ushort day, ushort grams) => new CurvePoint { Day = day, WeightInGrams = grams };

        /// <summary>
        /// Curve slots with both day and weight 0 are empty and skipped, so only the set points
        /// appear as day:grams.
        /// </summary>
        private static IEnumerable<string> Points(IEnumerable<CurvePoint> curve) =>
            curve.Where(p => p.Day != 0 || p.WeightInGrams != 0).Select(p => $"{p.Day}:{p.WeightInGrams}");
    }
}
