// Stand-in for a BAT2 poultry scale on Modbus (a device that can't be had here): the holding
// registers of one scale as 033's register maps (V150/V153) lay them out, with the commands behind
// them: configuration and its save, flock load/save/delete, the clock and its save, weighing
// start/pause/stop, the results window loaded for today, the first or the next archived day
// (statistics, histogram, uniformity worked out from the birds weighed), and the newest bird samples
// (V153 and later). Birds are put on the scale by Weigh. The V111 layout is not simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bat2ModbusScale
{
    public sealed class Scale
    {
        // Configuration (1-48, save 500)
        private const int VERSION = 1, BUILD = 2, HWVERSION = 3, ID_0 = 5, WS_RUNNING = 10, WS_WAITING = 11,
            WS_USEFLOCK = 12, WS_CURRENTFLOCK = 13, WS_CURVEDAYSHIFT = 14, WS_DATETIME_HOUR = 15,
            WS_QW_USEBOTHGENDERS = 20, WS_QW_INITIALWFEMALES = 21, WS_QW_INITIALWMALES = 22, WS_ONLINE = 24,
            HISTOGRAMRANGE = 32, UNIFORMITYRANGE = 33, MARGIN_ABOVE_FEMALES = 34, FILTER = 38,
            STABILIZATIONRANGE = 39, STABILIZATIONTIME = 40, AUTOMODE = 41, JUMPMODE = 42, CONFIG_LAST = 48,
            CONFIG_SAVE = 500;
        // Flock block (1001-1129) and its commands
        private const int FLOCK_NUMBER = 1001, FLOCK_TITLE = 1002, FLOCK_USECURVES = 1006, FLOCK_USEBOTHGENDERS = 1007,
            FLOCK_CURVE_F_DAY = 1010, FLOCK_CURVE_M_DAY = 1070, FLOCK_LAST = 1129, FLOCK_SIZE = FLOCK_LAST - FLOCK_NUMBER + 1,
            FLOCK_LOAD = 1500, FLOCK_SAVE = 1501, FLOCK_DELETE = 1502;
        // Clock (day, month, year, hour, minute) and its save
        private const int DATETIME_DAY = 2001, DATETIME_MIN = 2005, DATETIME_SAVE = 2500;
        // Weighing parameters (3001-3013) and commands
        private const int WEIGHING_ONLINE = 3001, WEIGHING_INITIALDAYNUMBER = 3002, WEIGHING_FLOCKNUMBER = 3003,
            WEIGHING_QW_USEBOTHGENDERS = 3004, WEIGHING_WAITINGFORSTART = 3007, WEIGHING_DATETIME_DAY = 3009,
            WEIGHING_LAST = 3013, WEIGHING_START = 3500, WEIGHING_PAUSE = 3501, WEIGHING_STOP = 3502;
        // Results window (4001-4109) and the day to load into it
        private const int RESULTS_DAYNUMBER = 4001, RESULTS_STAT_F = 4007, RESULTS_STAT_M = 4012, RESULTS_HIST_F = 4017,
            RESULTS_HIST_M = 4060, RESULTS_LASTAVERAGE_F = 4103, RESULTS_LAST = 4109,
            RESULTS_LOAD_TODAY = 4500, RESULTS_LOAD_FIRST_DAY = 4501, RESULTS_LOAD_NEXT_DAY = 4502;
        private const int CAL_FIRST = 5001, CAL_LAST = 5007;
        // Bird samples, newest first: U = minutes since saved << 2 | male << 1 | weight bit 16, L = weight bits 0-15
        private const int SAMPLE_FIRST = 6001, SAMPLE_COUNT = 101, SAMPLE_LAST = SAMPLE_FIRST + 2 * SAMPLE_COUNT - 1;
        private const int HISTOGRAM_STEPS = 39, DISABLED = 255;

        private readonly object sync = new object();
        private readonly ushort[] registers = new ushort[0x10000];
        private readonly Dictionary<int, ushort[]> flocks = new Dictionary<int, ushort[]>();
        private readonly List<Bird> birds = new List<Bird>();
        private TimeSpan clockOffset;
        private bool running;
        private DateTime startAt;
        private DateTime loadedDay;

        public Scale(byte address, string name = "1", ushort version = 0x153)
        {
            Address = address;
            registers[VERSION] = version;
            registers[BUILD] = 1;
            registers[HWVERSION] = 1;
            var id = name.PadLeft(10);
            for (var i = 0; i < 5; i++)
            {
                registers[ID_0 + i] = (ushort)(id[2 * i] << 8 | id[2 * i + 1]);
            }

            registers[HISTOGRAMRANGE] = 40;
            registers[UNIFORMITYRANGE] = 10;
            for (var i = 0; i < 4; i++)
            {
                registers[MARGIN_ABOVE_FEMALES + i] = 30;
            }

            registers[FILTER] = 12;
            registers[STABILIZATIONRANGE] = 30;
            registers[STABILIZATIONTIME] = 3;
            registers[JUMPMODE] = 2;
            LoadFlock(0);
        }

        public byte Address { get; }

        public DateTime Now => DateTime.Now + clockOffset;

        /// <summary>
        /// A bird saved at the given time (grams, up to 17 bits); its sex counts only when the weighing
        /// tells the sexes apart.
        /// </summary>
        public void Weigh(int grams, bool male, DateTime savedAt)
        {
            lock (sync)
            {
                birds.Add(new Bird { Grams = grams & 0x1FFFF, Male = male && UseBothGenders, SavedAt = savedAt });
            }
        }

        public void Weigh(int grams, bool male) => Weigh(grams, male, Now);

        public bool IsWeighing
        {
            get
            {
                lock (sync)
                {
                    return running && registers[WEIGHING_PAUSE] == 0 && Now >= startAt;
                }
            }
        }

        /// <summary>Target weight of the current flock's curve for today, in grams (0 without curves).</summary>
        public int TodayTarget(bool male)
        {
            lock (sync)
            {
                return Target(male, DayNumber(Now.Date));
            }
        }

        /// <summary>
        /// Answers one request PDU (function code and data) with the reply PDU, or with an exception
        /// reply: 1 unknown function, 2 an address the map does not hold or a read-only one written,
        /// 3 a bad count or value.
        /// </summary>
        public byte[] Handle(byte[] pdu)
        {
            lock (sync)
            {
                var function = pdu[0];
                if (function != 0x03 && function != 0x10)
                {
                    return Exception(function, 1);
                }

                if (pdu.Length < 5)
                {
                    return Exception(function, 3);
                }

                var start = pdu[1] << 8 | pdu[2];
                var count = pdu[3] << 8 | pdu[4];
                if (function == 0x03)
                {
                    if (count < 1 || count > 125)
                    {
                        return Exception(function, 3);
                    }

                    if (Enumerable.Range(start, count).Any(a => !Holds(a)))
                    {
                        return Exception(function, 2);
                    }

                    var reply = new List<byte> { function, (byte)(2 * count) };
                    foreach (var value in Enumerable.Range(start, count).Select(Read))
                    {
                        reply.Add((byte)(value >> 8));
                        reply.Add((byte)value);
                    }

                    return reply.ToArray();
                }

                if (count < 1 || count > 123 || pdu.Length != 6 + 2 * count || pdu[5] != 2 * count)
                {
                    return Exception(function, 3);
                }

                if (Enumerable.Range(start, count).Any(a => !Holds(a) || !Writable(a)))
                {
                    return Exception(function, 2);
                }

                for (var i = 0; i < count; i++)
                {
                    if (!Write(start + i, (ushort)(pdu[6 + 2 * i] << 8 | pdu[7 + 2 * i])))
                    {
                        return Exception(function, 3);
                    }
                }

                return pdu.Take(5).ToArray();
            }
        }

        private static byte[] Exception(byte function, byte code) => new[] { (byte)(function | 0x80), code };

        private bool Holds(int a) =>
            a >= VERSION && a <= CONFIG_LAST || a == CONFIG_SAVE ||
            a >= FLOCK_NUMBER && a <= FLOCK_LAST || a >= FLOCK_LOAD && a <= FLOCK_DELETE ||
            a >= DATETIME_DAY && a <= DATETIME_MIN || a == DATETIME_SAVE ||
            a >= WEIGHING_ONLINE && a <= WEIGHING_LAST || a >= WEIGHING_START && a <= WEIGHING_STOP ||
            a >= RESULTS_DAYNUMBER && a <= RESULTS_LAST || a >= RESULTS_LOAD_TODAY && a <= RESULTS_LOAD_NEXT_DAY ||
            a >= CAL_FIRST && a <= CAL_LAST ||
            a >= SAMPLE_FIRST && a <= SAMPLE_LAST && registers[VERSION] >= 0x153;

        private static bool Writable(int a) =>
            a >= 4 && a <= CONFIG_LAST && (a < WS_RUNNING || a > WS_ONLINE) || a == CONFIG_SAVE ||
            a >= FLOCK_NUMBER && a <= FLOCK_DELETE || a >= DATETIME_DAY && a <= DATETIME_SAVE ||
            a >= WEIGHING_ONLINE && a <= WEIGHING_STOP || a >= RESULTS_LOAD_TODAY && a <= RESULTS_LOAD_NEXT_DAY;

        private ushort Read(int a)
        {
            if (a == WS_RUNNING)
            {
                return (ushort)(running ? 1 : 0);
            }

            if (a == WS_WAITING)
            {
                return (ushort)(running && Now < startAt ? 1 : 0);
            }

            if (a >= DATETIME_DAY && a <= DATETIME_MIN)
            {
                return DateFields(Now)[a - DATETIME_DAY];
            }

            if (a >= SAMPLE_FIRST && a <= SAMPLE_LAST)
            {
                var slot = (a - SAMPLE_FIRST) / 2;
                var today = birds.Where(b => b.SavedAt.Date == Now.Date).OrderByDescending(b => b.SavedAt).Skip(slot).FirstOrDefault();
                if (today == null)
                {
                    return 0;
                }

                if ((a - SAMPLE_FIRST) % 2 == 1)
                {
                    return (ushort)today.Grams;
                }

                var minutes = Math.Min(0x3FFF, Math.Max(0, (int)(Now - today.SavedAt).TotalMinutes));
                return (ushort)(minutes << 2 | (today.Male ? 2 : 0) | today.Grams >> 16);
            }

            return registers[a];
        }

        /// <summary>Stores a value; writing a command register carries the command out.</summary>
        private bool Write(int a, ushort value)
        {
            registers[a] = value;
            switch (a)
            {
                case FLOCK_LOAD:
                    LoadFlock(value);
                    break;
                case FLOCK_SAVE:
                    flocks[registers[FLOCK_NUMBER]] = registers.Skip(FLOCK_NUMBER).Take(FLOCK_SIZE).ToArray();
                    break;
                case FLOCK_DELETE:
                    flocks.Remove(value);
                    break;
                case DATETIME_SAVE:
                    var set = ToDate(registers.Skip(DATETIME_DAY).Take(5).ToArray());
                    if (set == null)
                    {
                        return false;
                    }

                    clockOffset = set.Value - DateTime.Now;
                    break;
                case WEIGHING_START:
                    return Start();
                case WEIGHING_STOP:
                    running = false;
                    registers[WEIGHING_PAUSE] = 0;
                    break;
                case RESULTS_LOAD_TODAY:
                    LoadDay(Now.Date);
                    break;
                case RESULTS_LOAD_FIRST_DAY:
                    LoadDay(FirstDay);
                    break;
                case RESULTS_LOAD_NEXT_DAY:
                    LoadDay(loadedDay < Now.Date ? loadedDay.AddDays(1) : loadedDay);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Starts a weighing from the parameters at 3001-3013: now, or at the time given there when
        /// waiting for start is set.
        /// </summary>
        private bool Start()
        {
            var at = Now;
            if (registers[WEIGHING_WAITINGFORSTART] != 0)
            {
                var delayed = ToDate(registers.Skip(WEIGHING_DATETIME_DAY).Take(5).ToArray());
                if (delayed == null)
                {
                    return false;
                }

                at = delayed.Value;
            }

            var flock = registers[WEIGHING_FLOCKNUMBER];
            registers[WS_USEFLOCK] = (ushort)(flock != DISABLED ? 1 : 0);
            registers[WS_CURRENTFLOCK] = (ushort)(flock != DISABLED ? flock : 0);
            registers[WS_CURVEDAYSHIFT] = registers[WEIGHING_INITIALDAYNUMBER];
            var fields = DateFields(at);
            // The configuration block holds hour, minute, day, month, year.
            new[] { fields[3], fields[4], fields[0], fields[1], fields[2] }.CopyTo(registers, WS_DATETIME_HOUR);
            Array.Copy(registers, WEIGHING_QW_USEBOTHGENDERS, registers, WS_QW_USEBOTHGENDERS, 3);
            registers[WS_ONLINE] = registers[WEIGHING_ONLINE];
            registers[WEIGHING_PAUSE] = 0;
            startAt = at;
            running = true;
            birds.Clear();
            return true;
        }

        private void LoadFlock(int number)
        {
            if (!flocks.TryGetValue(number, out var block))
            {
                block = new ushort[FLOCK_SIZE];
                block[0] = (ushort)number;
                for (var i = 0; i < 4; i++)
                {
                    block[FLOCK_TITLE - FLOCK_NUMBER + i] = 0x2020;
                }
            }

            block.CopyTo(registers, FLOCK_NUMBER);
        }

        private bool UseBothGenders => registers[WS_USEFLOCK] != 0 && flocks.TryGetValue(registers[WS_CURRENTFLOCK], out var flock)
            ? flock[FLOCK_USEBOTHGENDERS - FLOCK_NUMBER] != 0
            : registers[WS_QW_USEBOTHGENDERS] != 0;

        private DateTime FirstDay => birds.Select(b => b.SavedAt.Date).Concat(new[] { running ? startAt.Date : Now.Date }).Min();

        private int DayNumber(DateTime day) => registers[WS_CURVEDAYSHIFT] + (day - FirstDay).Days;

        /// <summary>Weight of the last curve point at or before the day (the flock must use curves).</summary>
        private int Target(bool male, int dayNumber)
        {
            if (registers[WS_USEFLOCK] == 0 || !flocks.TryGetValue(registers[WS_CURRENTFLOCK], out var flock) || flock[FLOCK_USECURVES - FLOCK_NUMBER] == 0)
            {
                return 0;
            }

            var days = (male ? FLOCK_CURVE_M_DAY : FLOCK_CURVE_F_DAY) - FLOCK_NUMBER;
            return Enumerable.Range(0, 30).Where(i => flock[days + i] != 0 || flock[days + 30 + i] != 0)
                .Where(i => flock[days + i] <= dayNumber).Select(i => (int)flock[days + 30 + i]).LastOrDefault();
        }

        /// <summary>
        /// Fills the results window with the statistics of the day's birds: sums of weights and of their
        /// squares (floats), counts, histograms of 39 steps spanning HistogramRange percent of the
        /// average, the previous day's averages, the curve targets and the share of birds within
        /// UniformityRange percent of the average.
        /// </summary>
        private void LoadDay(DateTime day)
        {
            loadedDay = day;
            var dayNumber = DayNumber(day);
            var ofDay = birds.Where(b => b.SavedAt.Date == day).ToList();
            var time = ofDay.Count == 0 ? day : ofDay.Max(b => b.SavedAt);
            registers[RESULTS_DAYNUMBER] = (ushort)dayNumber;
            DateFields(time).CopyTo(registers, RESULTS_DAYNUMBER + 1);
            for (var sex = 0; sex < 2; sex++)
            {
                var male = sex == 1;
                var weights = ofDay.Where(b => b.Male == male).Select(b => (double)b.Grams).ToList();
                var average = weights.Count == 0 ? 0 : weights.Average();
                var stat = male ? RESULTS_STAT_M : RESULTS_STAT_F;
                PutFloat(stat, (float)weights.Sum());
                PutFloat(stat + 2, (float)weights.Sum(w => w * w));
                registers[stat + 4] = (ushort)weights.Count;

                var hist = male ? RESULTS_HIST_M : RESULTS_HIST_F;
                var center = (int)Math.Round(average);
                var step = Math.Max(1, (int)Math.Round(center * registers[HISTOGRAMRANGE] / 100.0 / HISTOGRAM_STEPS));
                PutInt(hist, center);
                PutInt(hist + 2, step);
                for (var i = 0; i < HISTOGRAM_STEPS; i++)
                {
                    registers[hist + 4 + i] = (ushort)weights.Count(w => Math.Max(0, Math.Min(HISTOGRAM_STEPS - 1, (int)Math.Round((w - center) / step) + HISTOGRAM_STEPS / 2)) == i);
                }

                var before = birds.Where(b => b.SavedAt.Date < day && b.Male == male).GroupBy(b => b.SavedAt.Date).OrderBy(g => g.Key).LastOrDefault();
                registers[RESULTS_LASTAVERAGE_F + sex] = (ushort)(before == null ? 0 : Math.Round(before.Average(b => b.Grams)));
                registers[RESULTS_LASTAVERAGE_F + 2 + sex] = (ushort)Target(male, dayNumber);
                var range = average * registers[UNIFORMITYRANGE] / 100.0;
                registers[RESULTS_LASTAVERAGE_F + 5 + sex] = (ushort)(weights.Count == 0 ? 0 : 100 * weights.Count(w => Math.Abs(w - average) <= range) / weights.Count);
            }

            registers[RESULTS_LASTAVERAGE_F + 4] = 1;
        }

        private void PutInt(int a, int value)
        {
            registers[a] = (ushort)(value >> 16);
            registers[a + 1] = (ushort)value;
        }

        private void PutFloat(int a, float value) => PutInt(a, BitConverter.ToInt32(BitConverter.GetBytes(value), 0));

        private static ushort[] DateFields(DateTime t) => new[] { (ushort)t.Day, (ushort)t.Month, (ushort)t.Year, (ushort)t.Hour, (ushort)t.Minute };

        private static DateTime? ToDate(ushort[] dayMonthYearHourMinute)
        {
            var f = dayMonthYearHourMinute;
            try
            {
                return new DateTime(f[2], f[1], f[0], f[3], f[4], 0);
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        private sealed class Bird
        {
            public int Grams;
            public bool Male;
            public DateTime SavedAt;
        }
    }
}
