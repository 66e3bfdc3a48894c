/*
 * Reads and writes a scale's holding registers through two caller-supplied delegates and turns raw
 * 16-bit values into device state: firmware version, configuration, clock, weighing status, flocks
 * with growth curves, daily statistics and single bird samples. Reads go through
 * ReadAndDecodeRegisters, which fetches one contiguous block and hands each register to
 * DecodeRegister, which maps V111 addresses onto the V150 layout and fills shared mutable state.
 * Statistics and samples are derived once per block afterwards. Writes choose V111 or V150
 * addresses by the decoded Version, and configuration and flock edits end with a commit register.
 */
namespace Syvilin.Bat.Modbus.Bat2Scale.Registers {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using Syvilin.Bat.Common;
    using Syvilin.Bat.Common.Sample.Statistics;
    using Syvilin.Bat.Common.Sample.Weight;
    using Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums;
    using Syvilin.Bat.Modbus.Bat2Scale.Registers.Types;
    using Flock = Syvilin.Bat.Modbus.Bat2Scale.Registers.Types.Flock;
    using Version = Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums.Version;
    using WeighingParameters = Syvilin.Bat.Modbus.Bat2Scale.Registers.Types.WeighingParameters;

    public class Bat2ModbusRegisterRw : IBat2ModbusRegisterRw {
        /// <summary>
        /// Taken only by ReadFlock, WriteFlock and the flock-based WriteWeighingParams. Every other
        /// read, write and the decoding behind them runs without it, so the shared decode targets
        /// below are not protected for those paths.
        /// </summary>
        private readonly object lockObj = new object();
        private readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Sum of female and male counts seen after the last successful ReadLastBirdWeights. The
        /// difference to the current sum decides how many sample slots the next call reads, and it
        /// drops back to zero when the device reports fewer birds than this value.
        /// </summary>
        private int lastKnownBirdsCount;
        private bool saveRawRegisterData;
        /// <summary>
        /// Rebuilt by ProcessBirdSampleRegister on each sample read and cleared when no new birds
        /// arrived. BirdWeights exposes this list directly, so callers see it change on the next
        /// read.
        /// </summary>
        private List<BirdWeight> birdWeights;
        /// <summary>
        /// Persists across calls and counts down. Each converted sample takes the next lower
        /// millisecond offset, and the counter restarts at LAST_MILLISECOND_MAX once it reaches
        /// zero or below.
        /// </summary>
        private int lastMillisecond;
        private const int LAST_MILLISECOND_MAX = 500;
        /// <summary>
        /// Each flock curve is written and decoded as exactly this many day/weight pairs, matching
        /// the thirty DAY and WEIGHT registers per gender in DecodeRegister.
        /// </summary>
        private const int REQUIRED_CURVE_POINTS_COUNT = 30;
        /// <summary>
        /// Decode target for every flock header, title and curve register. ReadFlock swaps in a
        /// fresh instance before reading, and WriteFlock replaces it with the caller's flock
        /// object.
        /// </summary>
        private Flock currentFlock = new Flock();
        /// <summary>
        /// Number of BirdSample slots. Every sample uses two registers, so a full read covers twice
        /// this many registers starting at MBREG_RESULTS_SAMPLE_FIRST.
        /// </summary>
        private const int MB_REG_SAMPLE_COUNT = 101;
        private const int FLOCKS_COUNT = 10;
        /// <summary>
        /// Cache of flocks indexed by flock number, filled by ReadFlock. Its length is
        /// FLOCKS_COUNT, so a flock number of 10 or more makes the store in ReadFlock throw an
        /// index exception after a successful read.
        /// </summary>
        private Flock[] flocks;
        /// <summary>
        /// Called with a start address and a register count. A null result is treated as a failed
        /// read by ReadAndDecodeRegisters.
        /// </summary>
        private readonly Func<ushort, ushort, IEnumerable<ushort>> readRegsFunc;
        /// <summary>
        /// Called with a start address and the values to write, and returns whether the write
        /// succeeded. Every write in this class, single or multi-register, ends here.
        /// </summary>
        private readonly Func<ushort, IEnumerable<ushort>, bool> writeRegsFunc;
        private readonly StatisticsBuilder statisticsBuilderM = new StatisticsBuilder();
        private readonly StatisticsBuilder statisticsBuilderF = new StatisticsBuilder();
        /// <summary>
        /// Bit 1 of a sample's flag word marks a male bird.
        /// </summary>
        private const ushort LG_SAMPLE_GENDER = 2;
        /// <summary>
        /// Bit 0 of the flag word holds bit 16 of the sample weight, letting weights go past 65535.
        /// </summary>
        private const ushort LG_SAMPLE_WEIGHT_MSB = 1;
        /// <summary>
        /// Bits 2 to 15 of the flag word, shifted right by the next constant, give the minutes
        /// since the sample was saved.
        /// </summary>
        private const ushort LG_SAMPLE_MASK_MINUTES_BETWEEN_SAVED_AND_NOW = 65532;
        private const ushort LG_SAMPLE_MASK_MINUTES_BETWEEN_SAVED_AND_NOW_SHIFT = 2;
        private const byte ASCII_SPACE = 32;
        /// <summary>
        /// DateOfTheDay years below this value are lifted to it by GetYearOrDefault while the
        /// results date fields are decoded one at a time.
        /// </summary>
        private const int MINIMUM_YEAR = 1000;
        // A leap year: its January holds every day number, so a decoded day starts a date there.
        private const int LEAP_YEAR = 2000;
        /// <summary>
        /// Holds the device name as ASCII bytes, two per ID register, filled by decoding or by a
        /// successful name write. V111 uses only bytes 8 and 9 as a big-endian number.
        /// </summary>
        private byte[] identificationNumber;

        /// <summary>
        /// Chains to the private constructor for the shared state, then keeps the delegates and
        /// creates the empty flock cache and raw-register dictionary. A null delegate throws before
        /// any other field is set here.
        /// </summary>
        public Bat2ModbusRegisterRw(Func<ushort, ushort, IEnumerable<ushort>> readRegsFunc, Func<ushort, IEnumerable<ushort>, bool> writeRegsFunc) : this() {
            this.readRegsFunc = readRegsFunc ?? throw new ArgumentNullException(nameof(readRegsFunc));
            this.writeRegsFunc = writeRegsFunc ?? throw new ArgumentNullException(nameof(writeRegsFunc));
            SetFlocks(new Flock[FLOCKS_COUNT]);
            this.RawRegisterdata = new Dictionary<int, ushort>();
        }

        /// <summary>
        /// Allocates the ID buffer, the bird sample slots and the Weighing object that decoding
        /// writes into. CurrentDateTime starts at DateTime's default until the clock registers are
        /// read.
        /// </summary>
        private Bat2ModbusRegisterRw() {
            this.identificationNumber = new byte[RegisterConstants.IdMaxLength];
            this.InitBirdWeights();
            this.CurrentDateTime = default(DateTime);
            this.Weighing = new Types.Weighing();
        }

        public bool SaveRawRegisterData {
            get => this.saveRawRegisterData;
            // Turning capture off empties RawRegisterdata at once, so a later switch back on
            // starts from an empty dictionary.
            set {
                this.saveRawRegisterData = value;
                if ( !value ) {
                    this.RawRegisterdata.Clear();
                }
            }
        }

        /// <summary>
        /// Address-to-value map of every register read while SaveRawRegisterData was on. A repeated
        /// address keeps only its latest value.
        /// </summary>
        public Dictionary<int, ushort> RawRegisterdata { get; }

        /// <summary>
        /// Passes checkVersionFirst false because this read is itself where the version register
        /// gets decoded; asking for a version check here would send an invalid version back into
        /// this same method.
        /// </summary>
        private bool ReadAndDecodeBaseConfig() => this.ReadAndDecodeRegisters(RegistersV111.START, RegistersV111.MBREG_CONFIG_MODEL, checkVersionFirst: false);

        private bool ReadAndDecodeRegisters(RegistersV150 a, RegistersV150 b, bool checkVersionFirst = true) => this.ReadAndDecodeRegisters((ushort) a, (ushort) b, checkVersionFirst);
        private bool ReadAndDecodeRegisters(RegistersV153 a, RegistersV153 b, bool checkVersionFirst = true) => this.ReadAndDecodeRegisters((ushort) a, (ushort) b, checkVersionFirst);
        private bool ReadAndDecodeRegisters(RegistersV111 a, RegistersV111 b, bool checkVersionFirst = true) => this.ReadAndDecodeRegisters((ushort) a, (ushort) b, checkVersionFirst);

        /// <summary>
        /// Refreshes IsPaused from the pause register. V150 addresses are used whatever the decoded
        /// version is.
        /// </summary>
        public bool ReadPause() => this.ReadAndDecodeRegisters(RegistersV150.MBREG_WEIGHING_PAUSE, RegistersV150.MBREG_WEIGHING_PAUSE);

        /// <summary>
        /// Issues two reads and returns Status built from the IsStarted, IsWaiting and IsPaused
        /// flags. The read results are ignored, so a failed read leaves the flags from the previous
        /// decode and the returned status can be stale.
        /// </summary>
        public WeighingStatus GetWeighingStatus() {
            this.ReadPause();
            if ( this.Version == Version.V111 ) {
                this.ReadAndDecodeRegisters(RegistersV111.MBREG_CONFIG_WS_RUNNING, RegistersV111.MBREG_CONFIG_WS_WAITING);
            } else {
                this.ReadAndDecodeRegisters(RegistersV150.MBREG_CONFIG_WS_RUNNING, RegistersV150.MBREG_CONFIG_WS_WAITING);
            }

            return this.Status;
        }

        /// <summary>
        /// Pause writes 1 and Unpause writes 0 to the same register, which GetWeighingStatus reads
        /// back into IsPaused.
        /// </summary>
        public bool Pause() => this.WriteHoldingRegister(RegistersV150.MBREG_WEIGHING_PAUSE, 1);
        public bool Unpause() => this.WriteHoldingRegister(RegistersV150.MBREG_WEIGHING_PAUSE, 0);

        /// <summary>
        /// Decodes day, month, year, hour and minute in register order, which the LEAP_YEAR
        /// handling of the day field in DecodeRegister relies on.
        /// </summary>
        public bool ReadDateTime() => this.ReadAndDecodeRegisters(RegistersV150.MBREG_DATETIME_DAY, RegistersV150.MBREG_DATETIME_MIN);

        /// <summary>
        /// The five fields go as one block starting at the day register; writing 1 to
        /// MBREG_DATETIME_NOW only happens after that block succeeded. A failed block write returns
        /// false without touching the NOW register.
        /// </summary>
        public bool WriteDateTime(ushort day, ushort month, ushort year, ushort hour, ushort min) {
            if ( !this.WriteHoldingRegisters(RegistersV150.MBREG_DATETIME_DAY, new ushort[] {day, month, year, hour, min}) ) {
                return false;
            }

            return this.WriteHoldingRegister(RegistersV150.MBREG_DATETIME_NOW, 1);
        }

        /// <summary>
        /// Writing 0 to one of the three load registers selects which archived day the results
        /// block shows, and the following read of DAYNUMBER through REALUNIFORMITY_M covers the
        /// whole statistics range, so DecodeRegisters recalculates both genders' statistics.
        /// </summary>
        private bool MoveArchiveToDayAndDecode(ArchiveDay day) {
            RegistersV150 register;
            switch ( day ) {
                case ArchiveDay.TODAY:
                    register = RegistersV150.MBREG_RESULTS_LOAD_TODAY;
                    break;
                case ArchiveDay.FIRST_DAY:
                    register = RegistersV150.MBREG_RESULTS_LOAD_FIRST_DAY;
                    break;
                case ArchiveDay.NEXT_DAY:
                    register = RegistersV150.MBREG_RESULTS_LOAD_NEXT_DAY;
                    break;
                // Only the three enum values are handled; any other value cast into ArchiveDay
                // throws here before a register is written.
                default: throw new ArgumentOutOfRangeException(nameof(day), day, null);
            }

            if ( !this.WriteHoldingRegister(register, 0) ) {
                this.logger.Debug($"Move archive to day: {day} was failed.");
                return false;
            }

            if ( this.ReadAndDecodeRegisters(RegistersV150.MBREG_RESULTS_DAYNUMBER, RegistersV150.MBREG_RESULTS_REALUNIFORMITY_M) ) {
                return true;
            }

            return false;
        }

        private enum ArchiveDay {
            TODAY,
            FIRST_DAY,
            NEXT_DAY
        }

        /// <summary>
        /// The range is inclusive on both ends and accepts either order. For start 10 and stop 14
        /// the count is 5; for start 14 and stop 10 the count is also 5 and reading starts at 10.
        /// With checkVersionFirst and an invalid Version, the base configuration is read first and
        /// its result ignored.
        /// </summary>
        private bool ReadAndDecodeRegisters(ushort start, ushort stop, bool checkVersionFirst) {
            if ( checkVersionFirst && !this.VersionValid ) {
                this.ReadAndDecodeBaseConfig();
            }

            ushort count;
            if ( start == stop ) {
                count = 1;
            } else if ( stop > start ) {
                count = (ushort) (stop - start + 1);
            } else {
                count = (ushort) (start - stop + 1);
                start = stop; //change order
            }

            // A null from the read delegate fails the whole call before any decoding, so no state
            // changes; a shorter non-null block is decoded as far as it goes.
            var values = this.ReadHoldingRegisters(start, count);
            if ( values == null ) {
                return false;
            }

            return this.DecodeRegisters(start, values);
        }

#pragma warning disable PRW0012 // T method can be made static.
        /// <summary>
        /// Capture into RawRegisterdata happens here for every read, so RegisterDump and the
        /// decoding reads all feed the same dictionary when SaveRawRegisterData is on.
        /// </summary>
        private IEnumerable<ushort> ReadHoldingRegisters(ushort from, ushort count) {
            var result = this.readRegsFunc(from, count);
            if ( this.SaveRawRegisterData ) {
                this.SaveRawData(from, result);
            }

            return result;
        }
#pragma warning restore PRW0012 // T method can be made static.

        /// <summary>
        /// Values are stored at consecutive addresses from the start address. Reading 3 values from
        /// 1001 stores keys 1001, 1002 and 1003, replacing any older entries at those keys.
        /// </summary>
        private void SaveRawData(ushort from, IEnumerable<ushort> values) {
            if ( values == null || !values.Any() ) {
                return;
            }

            var addr = from;
            foreach ( var v in values ) {
                if ( this.RawRegisterdata.ContainsKey(addr) ) {
                    this.RawRegisterdata[addr] = v;
                } else {
                    this.RawRegisterdata.Add(addr, v);
                }

                addr++;
            }
        }

#pragma warning disable PRW0012 // T method can be made static.
        private bool WriteHoldingRegisters(RegistersV150 to, IEnumerable<ushort> value) => this.WriteHoldingRegisters((ushort) to, value);

        private bool WriteHoldingRegisters(ushort to, IEnumerable<ushort> value) => this.writeRegsFunc(to, value);
#pragma warning restore PRW0012 // T method can be made static.

        private bool WriteHoldingRegister(RegistersV111 to, ushort value) => this.WriteHoldingRegister((ushort) to, value);
        private bool WriteHoldingRegisters(RegistersV111 to, IEnumerable<ushort> value) => this.WriteHoldingRegisters((ushort) to, value);

        private bool WriteHoldingRegister(RegistersV150 to, ushort value) => this.WriteHoldingRegister((ushort) to, value);

        /// <summary>
        /// A single value goes through the multi-register path as a one-element list, so single and
        /// block writes both reach the write delegate with a start address and a sequence.
        /// </summary>
        private bool WriteHoldingRegister(ushort to, ushort value) => this.WriteHoldingRegisters(to, new List<ushort> {value});

        /// <summary>
        /// V111 uses its own register address; every other version, including ones VersionValid
        /// rejects, uses the V150 address. The three setters below follow the same pattern.
        /// </summary>
        public bool WriteFilter(ushort value) {
            if ( this.Version == Version.V111 ) {
                return this.WriteHoldingRegister(RegistersV111.MBREG_CONFIG_FILTER, value);
            }

            return this.WriteHoldingRegister(RegistersV150.MBREG_CONFIG_FILTER, value);
        }

        public bool WriteStabilizationRange(ushort value) {
            if ( this.Version == Version.V111 ) {
                return this.WriteHoldingRegister(RegistersV111.MBREG_CONFIG_STABILIZATIONRANGE, value);
            }

            return this.WriteHoldingRegister(RegistersV150.MBREG_CONFIG_STABILIZATIONRANGE, value);
        }

        public bool WriteStabilizationTime(ushort value) {
            if ( this.Version == Version.V111 ) {
                return this.WriteHoldingRegister(RegistersV111.MBREG_CONFIG_STABILIZATIONTIME, value);
            }

            return this.WriteHoldingRegister(RegistersV150.MBREG_CONFIG_STABILIZATIONTIME, value);
        }

        /// <summary>
        /// The pause register is cleared before the stop command; the Unpause result is ignored,
        /// and only the stop write decides the return value.
        /// </summary>
        public bool Stop() {
            this.Unpause();
            return this.WriteHoldingRegister(RegistersV150.MBREG_WEIGHING_STOP, 1);
        }

        public bool Start() => this.WriteHoldingRegister(RegistersV150.MBREG_WEIGHING_START, 1);

        /// <summary>
        /// The four margins occupy consecutive registers from MARGIN_ABOVE_FEMALES in the order
        /// above females, above males, below females, below males, which is why the array order
        /// differs from the parameter order.
        /// </summary>
        public bool WriteMargins(ushort above, ushort below, ushort aboveF, ushort belowF) {
            if ( this.Version == Version.V111 ) {
                return this.WriteHoldingRegisters(RegistersV111.MBREG_CONFIG_MARGIN_ABOVE_FEMALES, new ushort[] {aboveF, above, belowF, below});
            }

            return this.WriteHoldingRegisters(RegistersV150.MBREG_CONFIG_MARGIN_ABOVE_FEMALES, new ushort[] {aboveF, above, belowF, below});
        }

        public bool WriteJumpMode(ushort value) {
            if ( this.Version == Version.V111 ) {
                return this.WriteHoldingRegister(RegistersV111.MBREG_CONFIG_JUMPMODE, value);
            }

            return this.WriteHoldingRegister(RegistersV150.MBREG_CONFIG_JUMPMODE, value);
        }

        public bool WriteAutoMode(ushort value) {
            if ( this.Version == Version.V111 ) {
                return this.WriteHoldingRegister(RegistersV111.MBREG_CONFIG_AUTOMODE, value);
            }

            return this.WriteHoldingRegister(RegistersV150.MBREG_CONFIG_AUTOMODE, value);
        }

        /// <summary>
        /// Writing 1 to the commit register applies configuration values written before it;
        /// WriteSavingParameters, WriteStatisticParameters and WriteDeviceName all end with this
        /// call.
        /// </summary>
        public bool CommitConfiguration() => this.WriteHoldingRegister(RegistersV150.MBREG_WS_CONFIG_COMMIT, 1);

        /// <summary>
        /// Writes thirteen consecutive registers from MBREG_WS_QW_MODE: mode 0, the day number,
        /// DisabledValue for the curve, the gender flag, female then male weights, 0 for delayed
        /// start, DisabledValue, and a start date of day 1, month 1, year 2000, hour 1, minute 1.
        /// The positions match the flock-based overload below.
        /// </summary>
        public bool WriteWeighingParams(
            ushort dayNumber,
            ushort bothGenders,
            ushort males,
            ushort females) =>
            this.WriteHoldingRegisters(
                RegistersV150.MBREG_WS_QW_MODE,
                new ushort[] {
                    0,
                    dayNumber,
                    RegisterConstants.DisabledValue,
                    bothGenders,
                    females,
                    males,
                    0,
                    RegisterConstants.DisabledValue,
                    (ushort) 1,
                    (ushort) 1,
                    2000,
                    1,
                    1
                });

        /// <summary>
        /// Returns the shared Weighing object, not a copy, so later decodes of the same registers
        /// change what the caller holds. A failed read returns null.
        /// </summary>
        public Types.Weighing ReadWeighingParameters() => this.ReadAndDecodeRegisters(RegistersV150.MBREG_CONFIG_WS_USEFLOCK, RegistersV150.MBREG_CONFIG_WS_ONLINE) ? this.Weighing : null;

        /// <summary>
        /// A set DelayedStart sends flag 1 and that time; otherwise the flag is 0 and the current
        /// local time fills the date fields. The curve register gets the flock number only when
        /// UseCurves is above zero, else DisabledValue truncated to a byte.
        /// </summary>
        public bool WriteWeighingParams(Flock flock, Types.WeighingParameters parameters) {
            lock ( this.lockObj ) {
                ushort hasDelayedStart = 0;
                var timeStart = DateTime.Now;
                if ( parameters.DelayedStart.HasValue ) {
                    hasDelayedStart = 1;
                    timeStart = parameters.DelayedStart.Value;
                }

                var curveNumber = (byte) RegisterConstants.DisabledValue;
                if ( flock.UseCurves > 0 ) {
                    curveNumber = flock.Number;
                }

                return
                    this.WriteHoldingRegisters(
                        RegistersV150.MBREG_WS_QW_MODE,
                        new ushort[] {
                            0,
                            parameters.InitialDayNumber,
                            curveNumber,
                            flock.UseBothGenders,
                            parameters.InitialWeightFemalesInGrams,
                            parameters.InitialWeightMalesInGrams,
                            hasDelayedStart,
                            RegisterConstants.DisabledValue,
                            (ushort) timeStart.Day,
                            (ushort) timeStart.Month,
                            (ushort) timeStart.Year,
                            (ushort) timeStart.Hour,
                            (ushort) timeStart.Minute
                        });
            }
        }

        /// <summary>
        /// The values read are kept in locals only, so the call's lasting effect is through
        /// ReadHoldingRegisters: with SaveRawRegisterData on, every register of these seven blocks
        /// ends up in RawRegisterdata.
        /// </summary>
        public void RegisterDump() {
            var raw = this.ReadHoldingRegisters(1, 47);
            var stat = this.ReadHoldingRegisters(1001, 501);
            var flocks = this.ReadHoldingRegisters(2001, 499);
            var results = this.ReadHoldingRegisters(3001, 501);
            var samples = this.ReadHoldingRegisters(4001, 501);
            var weights = this.ReadHoldingRegisters(5001, 6);
            var statN1 = this.ReadHoldingRegisters(6001, 201);
        }

        /// <summary>
        /// Slots are allocated once and reused. DecodeBirdSampleRegister merges bits into a slot's
        /// existing Weight, so each slot keeps values from earlier reads until its registers are
        /// decoded again.
        /// </summary>
        private void InitBirdWeights() {
            this.BirdSamples = new BirdSample[MB_REG_SAMPLE_COUNT];
            for ( var i = 0; i < this.BirdSamples.Length; i++ ) {
                this.BirdSamples[i] = new BirdSample();
            }

            this.birdWeights = new List<BirdWeight>();
        }

        /// <summary>
        /// Reads today's statistics to learn the current bird count, then reads only the sample
        /// registers for birds added since the last call. Example: last known 20, now 23, so 3
        /// samples and registers FIRST through FIRST+5 are read. If the count drops to 15, the
        /// counter resets to 0 and 15 samples are read.
        /// </summary>
        public bool ReadLastBirdWeights() {
            if ( !this.ReadTodayStatistics() ) {
                return false;
            }

            var actualCount = this.StatisticsFemale.Count + this.StatisticsMale.Count;
            if ( this.lastKnownBirdsCount > actualCount ) {
                this.lastKnownBirdsCount = 0;
            }

            var requiredBirds = actualCount - this.lastKnownBirdsCount;

            // No new birds empties BirdWeights and still counts as success, so callers cannot get
            // the previous batch again.
            if ( requiredBirds == 0 ) {
                this.birdWeights.Clear();
                return true;
            }

            // More new birds than sample slots are cut to MB_REG_SAMPLE_COUNT, and the count
            // stored afterwards is the full total, so the birds beyond the slots are not read
            // later.
            if ( requiredBirds > MB_REG_SAMPLE_COUNT ) {
                requiredBirds = MB_REG_SAMPLE_COUNT;
            }

            // Each sample spans two registers, hence the shift by one. A count of 3 reads FIRST
            // through FIRST+5.
            if ( !this.ReadAndDecodeRegisters(RegistersV153.MBREG_RESULTS_SAMPLE_FIRST, RegistersV153.MBREG_RESULTS_SAMPLE_FIRST + (ushort) (requiredBirds << 1) - 1) ) {
                return false;
            }

            this.lastKnownBirdsCount = this.StatisticsFemale.Count + this.StatisticsMale.Count;
            return true;
        }

        public IEnumerable<BirdWeight> BirdWeights => this.birdWeights;

        private BirdSample[] BirdSamples { get; set; }

        /// <summary>
        /// Converts valid slots from startIdx up to half the block length into BirdWeight entries.
        /// Each gets a millisecond offset counting down from 499; for example three samples get
        /// +499, +498 and +497 ms, and the count continues from there on the next call.
        /// </summary>
        private void ProcessBirdSampleRegister(ushort address, ushort[] enumeratedRegisters) {
            var startIdx = address - (ushort) RegistersV153.MBREG_RESULTS_SAMPLE_FIRST;
            var lastIdx = enumeratedRegisters.Length >> 1; // /2

            this.birdWeights.Clear();
            for ( var i = startIdx; i < lastIdx; i++ ) {
                if ( this.BirdSamples[i].IsValidSample ) {
                    var sample = this.BirdSamples[i].ConvertToBirdWeight();
                    if ( this.lastMillisecond <= 0 ) {
                        this.lastMillisecond = LAST_MILLISECOND_MAX;
                    }

                    sample.TimeStamp = sample.TimeStamp.Add(TimeSpan.FromMilliseconds(--this.lastMillisecond));
                    this.birdWeights.Add(sample);
                }
            }
        }

        /// <summary>
        /// Inclusive range test on the V153 sample addresses, used both to flag a block for sample
        /// processing and to route single registers in DecodeRegister.
        /// </summary>
        private static bool IsBirdSampleRegister(ushort address) => address >= (ushort) RegistersV153.MBREG_RESULTS_SAMPLE_FIRST && address <= (ushort) RegistersV153.MBREG_RESULTS_SAMPLE_LAST;

        /// <summary>
        /// Two registers fill one slot. Flag word example: 0x0013 sets Male (bit value 2), gives 4
        /// minutes ((0x0013 &amp; 65532) &gt;&gt; 2), and sets bit 16 of Weight. The other register
        /// replaces only the low 16 bits of Weight. Which branch runs is decided by testing the
        /// address against the MBREG_CONFIG_VERSION bits.
        /// </summary>
        private void DecodeBirdSampleRegister(ushort value, RegistersV153 v153Addr, bool useBothGender) {
            var idx = CalcSampleIndex(v153Addr);
            if ( (v153Addr & RegistersV153.MBREG_CONFIG_VERSION) != 0 ) {
                this.BirdSamples[idx].Male = (value & LG_SAMPLE_GENDER) != 0;
                this.BirdSamples[idx].MinutesBetweenSavedAndNow = (byte) ((value & LG_SAMPLE_MASK_MINUTES_BETWEEN_SAVED_AND_NOW) >> LG_SAMPLE_MASK_MINUTES_BETWEEN_SAVED_AND_NOW_SHIFT);
                // Keeps the low 16 bits held and replaces bit 16.
                this.BirdSamples[idx].Weight &= 0xFFFF;
                this.BirdSamples[idx].Weight |= (value & LG_SAMPLE_WEIGHT_MSB) << 16;
            } else {
                // Clears the low 16 bits and keeps bit 16 and above, so the flag word's weight bit
                // survives whichever register of the pair is decoded first.
                this.BirdSamples[idx].Weight &= ~0xFFFF;
                this.BirdSamples[idx].Weight |= value;
            }

            this.BirdSamples[idx].UseBothGenders = useBothGender;
        }

        /// <summary>
        /// Two registers per slot: address FIRST+5 gives index (5 &gt;&gt; 1) = 2.
        /// </summary>
        private static int CalcSampleIndex(RegistersV153 v153Addr) => ((ushort) v153Addr - (ushort) RegistersV153.MBREG_RESULTS_SAMPLE_FIRST) >> 1; // /2

        /// <summary>
        /// Set only by DecodeRegister when the version register is decoded; every version-dependent
        /// read and write uses the value from the last such decode.
        /// </summary>
        public Version Version { get; private set; }

        /// <summary>
        /// Decoding the margin, filter, stabilization, mode, unit, histogram and uniformity
        /// registers writes into this object, so it must be set, by ReadConfig or this setter,
        /// before any read that covers those registers.
        /// </summary>
        public Configuration Configuration { get; set; }

        /// <summary>
        /// Reads the base block to get the version, then creates a new Configuration before the
        /// configuration block is decoded because DecodeRegister writes into it. Version and
        /// ScaleName are copied in even if the second read failed, and that read's result is
        /// returned.
        /// </summary>
        public bool ReadConfig() {
            if ( !this.ReadAndDecodeBaseConfig() ) {
                return false;
            }

            this.Configuration = new Types.Configuration();
            var result = this.ReadAndDecodeRegisters(RegistersV150.MBREG_CONFIG_LANGUAGE, RegistersV150.MBREG_CONFIG_CORRECTION_CORRECTION);
            this.Configuration.Version = this.Version;
            this.Configuration.ScaleName = this.ScaleName;
            return result;
        }

        /// <summary>
        /// Writes back the saving and statistic parameters of Configuration, each set committed.
        /// </summary>
        public bool WriteConfig() => this.WriteSavingParameters(this.Configuration.SavingParameters) && this.WriteStatisticParameters(this.Configuration.StatisticParameters);

        /// <summary>
        /// V160 through V199 are tested as an integer range, so any enum value between those two
        /// counts as valid; DecodeRegister maps every unlisted version number to V199, which
        /// therefore passes too.
        /// </summary>
        public bool VersionValid =>
            this.Version == Version.V111 || this.Version == Version.V150 || this.Version == Version.V153 ||
            ((int) this.Version >= (int) Version.V160 && (int) this.Version <= (int) Version.V199);

        /// <summary>
        /// V111 keeps the name as one numeric register, later versions as five character registers.
        /// Both skip the version check, so Version must already be decoded for the right layout to
        /// be chosen.
        /// </summary>
        public bool ReadDeviceName() {
            if ( this.Version == Version.V111 ) {
                return this.ReadAndDecodeRegisters(RegistersV111.MBREG_CONFIG_ID, RegistersV111.MBREG_CONFIG_ID, checkVersionFirst: false);
            }

            return this.ReadAndDecodeRegisters(RegistersV150.MBREG_CONFIG_ID_0, RegistersV150.MBREG_CONFIG_ID_4, checkVersionFirst: false);
        }

        /// <summary>
        /// Validates everything first, so an out-of-range value throws before any register is
        /// written. The writes then run in order and stop at the first failure, and the commit runs
        /// only after all succeeded. Percent values cast through double to ushort lose their
        /// fraction: 12.7 is sent as 12.
        /// </summary>
        public bool WriteSavingParameters(SavingParameters parameters) {
            CheckParameterRanges(parameters);
            var range = RegisterConstants.GetStabilizationRangeRaw(parameters.StabilizationRange);
            return
                this.WriteMargins(
                    (ushort) (double) parameters.MarginAboveMales,
                    (ushort) (double) parameters.MarginBelowMales,
                    (ushort) (double) parameters.MarginAboveFemales,
                    (ushort) (double) parameters.MarginBelowFemales) &&
                this.WriteFilter(parameters.Filter) &&
                this.WriteStabilizationRange(range) &&
                this.WriteStabilizationTime(parameters.StabilizationTime) &&
                this.WriteJumpMode((ushort) parameters.JumpMode) &&
                this.WriteAutoMode((ushort) parameters.AutoMode) &&
                this.CommitConfiguration();
        }


        /// <summary>
        /// Reads margins through auto mode and returns Configuration.SavingParameters, which is
        /// null-reference territory unless Configuration was set beforehand. A failed read returns
        /// null.
        /// </summary>
        public SavingParameters ReadSavingParameters() => !this.ReadAndDecodeRegisters(RegistersV150.MBREG_CONFIG_MARGIN_ABOVE_FEMALES, RegistersV150.MBREG_CONFIG_AUTOMODE, checkVersionFirst: false) ? null : this.Configuration.SavingParameters;

        public StatisticParameters ReadStatisticParameters() => !this.ReadAndDecodeRegisters(RegistersV150.MBREG_CONFIG_HISTOGRAMRANGE, RegistersV150.MBREG_CONFIG_UNIFORMITYRANGE, checkVersionFirst: false) ? null : this.Configuration.StatisticParameters;

        /// <summary>
        /// Ranges are checked before the status read, and a non-STOPPED status throws
        /// InvalidOperationException instead of returning false. Both values are truncated to whole
        /// units before writing.
        /// </summary>
        public bool WriteStatisticParameters(StatisticParameters parameters) {
            CheckParameterRanges(parameters);

            if ( this.GetWeighingStatus() != WeighingStatus.STOPPED ) {
                throw new InvalidOperationException("Cannot change statistic parameters. Weighing process must be STOPPED!");
            }

            return
                this.WriteHoldingRegister(RegistersV150.MBREG_CONFIG_HISTOGRAMRANGE, (ushort) (double) parameters.HistogramRange) &&
                this.WriteHoldingRegister(RegistersV150.MBREG_CONFIG_UNIFORMITYRANGE, (ushort) (double) parameters.UniformityRange) &&
                this.CommitConfiguration();
        }

        private static void CheckParameterRanges(StatisticParameters parameters) {
            if ( parameters == null ) {
                throw new ArgumentNullException(nameof(parameters));
            }

            // A null range fails here too, so an unset HistogramRange throws
            // InvalidOperationException rather than ArgumentNullException.
            if ( parameters.HistogramRange == null || parameters.HistogramRange < (Percent) RegisterConstants.MinHistogramRange || parameters.HistogramRange > (Percent) RegisterConstants.MaxHistogramRange ) {
                throw new InvalidOperationException($"Invalid histogram range value: '{parameters.HistogramRange}', minimum is: '{RegisterConstants.MinHistogramRange}', maximum is '{RegisterConstants.MaxHistogramRange}'");
            }

            if ( parameters.UniformityRange == null || parameters.UniformityRange < (Percent) RegisterConstants.MinUniformityRange || parameters.UniformityRange > (Percent) RegisterConstants.MaxUniformityRange ) {
                throw new InvalidOperationException($"Invalid uniformity range value: '{parameters.UniformityRange}', minimum is: '{RegisterConstants.MinUniformityRange}', maximum is '{RegisterConstants.MaxUniformityRange}'");
            }
        }

        /// <summary>
        /// Each failed check throws InvalidOperationException naming the value and the allowed
        /// range; only a null parameters object gives ArgumentNullException.
        /// </summary>
        private static void CheckParameterRanges(SavingParameters parameters) {
            if ( parameters == null ) {
                throw new ArgumentNullException(nameof(parameters));
            }

            CheckMargin(nameof(parameters.MarginAboveMales), parameters.MarginAboveMales);
            CheckMargin(nameof(parameters.MarginBelowMales), parameters.MarginBelowMales);
            CheckMargin(nameof(parameters.MarginAboveFemales), parameters.MarginAboveFemales);
            CheckMargin(nameof(parameters.MarginBelowFemales), parameters.MarginBelowFemales);

            if ( parameters.Filter < RegisterConstants.MinFilter || parameters.Filter > RegisterConstants.MaxFilter ) {
                throw new InvalidOperationException($"Invalid Filter value: '{parameters.Filter}', minimum is: '{RegisterConstants.MinFilter}', maximum is: '{RegisterConstants.MaxFilter}'");
            }

            // The stabilization range is checked after conversion to its raw register value, the
            // same conversion WriteSavingParameters sends, so the limits apply to what reaches the
            // device.
            var range = RegisterConstants.GetStabilizationRangeRaw(parameters.StabilizationRange);
            if ( range < RegisterConstants.MinPercentageForStabilizationRange || range > RegisterConstants.MaxValueForStabilizationRangeRegister ) {
                throw new InvalidOperationException($"Invalid Stabilization range value: '{range}', minimum is: '{RegisterConstants.MinPercentageForStabilizationRange}', maximum is: '{RegisterConstants.MaxValueForStabilizationRangeRegister}'");
            }

            if ( parameters.StabilizationTime < RegisterConstants.MinStabilizationTime || parameters.StabilizationTime > RegisterConstants.MaxStabilizationTime ) {
                throw new InvalidOperationException($"Invalid Stabilization range value: '{parameters.StabilizationTime}', minimum is: '{RegisterConstants.MinStabilizationTime}', maximum is: '{RegisterConstants.MaxStabilizationTime}'");
            }
        }

        /// <summary>
        /// A null margin or one outside MinMargin to MaxMargin, inclusive, throws.
        /// </summary>
        private static void CheckMargin(string name, Percent margin) {
            if ( margin == null || margin < RegisterConstants.MinMargin || margin > RegisterConstants.MaxMargin ) {
                throw new InvalidOperationException($"Margin: '{name}' has not valid value: '{margin}', minimum is: '{RegisterConstants.MinMargin}', maximum is: '{RegisterConstants.MaxMargin}'");
            }
        }

        /// <summary>
        /// V111 takes a number, V150 returns false without writing, and every other version writes
        /// the character form. The commit runs only after a successful name write.
        /// </summary>
        public bool WriteDeviceName(string name) {
            switch ( this.Version ) {
                case Version.V111:
                    if ( !this.WriteDeviceNameForVersion111(name) ) {
                        return false;
                    }

                    break;
                case Version.V150:
                    return false; //Does not support
                default:
                    if ( !this.WriteDeviceNameForVersion15X(name) ) {
                        return false;
                    }

                    break;
            }

            return this.CommitConfiguration();
        }

        /// <summary>
        /// The name must parse as a ushort, so for example "1234" is accepted and "12a" or "70000"
        /// return false with nothing written. After the write the ID buffer is cleared and only
        /// bytes 8 and 9 are set.
        /// </summary>
        private bool WriteDeviceNameForVersion111(string name) {
            if ( !ushort.TryParse(name, out var parsedValue) ) {
                return false;
            }

            if ( !this.WriteHoldingRegister(RegistersV111.MBREG_CONFIG_ID, parsedValue) ) {
                return false;
            }

            Array.Clear(this.identificationNumber, 0, RegisterConstants.IdMaxLength);
            this.DecodeScaleNameForVersion111(parsedValue);
            return true;
        }

        /// <summary>
        /// The name is right-aligned in IdMaxLength bytes and sent as big-endian pairs from ID_0.
        /// The local buffer replaces identificationNumber only when the write succeeds, so a failed
        /// write keeps the old name.
        /// </summary>
        private bool WriteDeviceNameForVersion15X(string name) {
            var data = ConvertNameToArray(name, RegisterConstants.IdMaxLength);
            var values = ByteArrayToUshort(data);
            var result = this.WriteHoldingRegisters(RegistersV150.MBREG_CONFIG_ID_0, values);
            if ( result ) {
                this.identificationNumber = data;
            }

            return result;
        }

        /// <summary>
        /// Returns the cache array itself; entries stay null until ReadFlock fills them.
        /// </summary>
        public Flock[] GetFlocks() => this.flocks;

        private void SetFlocks(Flock[] value) {
            this.flocks = value;
        }

        /// <summary>
        /// Selects the flock by writing its number to the request register, then decodes the header
        /// and both curves into a fresh Flock. Only a fully decoded flock has its name converted
        /// and replaces the cached entry.
        /// </summary>
        public bool ReadFlock(byte flockNumber) {
            lock ( this.lockObj ) {
                if ( !this.WriteHoldingRegister(RegistersV150.MBREG_FLOCK_REQUEST, flockNumber) ) {
                    return false;
                }

                this.currentFlock = new Flock();
                var result =
                    this.ReadAndDecodeRegisters(
                        RegistersV150.MBREG_FLOCK_HEADER_NUMBER,
                        RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_30,
                        checkVersionFirst: false);

                if ( result ) {
                    this.currentFlock.ConvertFlockName();
                    this.GetFlocks()[flockNumber] = this.currentFlock;
                }

                return result;
            }
        }

        /// <summary>
        /// Replaces currentFlock with the caller's object and cuts or pads both curves on it, so
        /// the caller's flock changes even if a write later fails. The request register is written
        /// first, then header and curves, and the commit only after all succeeded.
        /// </summary>
        public bool WriteFlock(Flock flock) {
            lock ( this.lockObj ) {
                this.currentFlock = flock;
                this.currentFlock.SetFemaleCurve(this.NormalizeCurve(flock.GetFemaleCurve()).ToArray());
                this.currentFlock.SetMaleCurve(this.NormalizeCurve(flock.GetMaleCurve()).ToArray());

                if ( !this.WriteHoldingRegister(RegistersV150.MBREG_FLOCK_REQUEST, this.currentFlock.Number) || !this.WriteFlockHeader(this.currentFlock) || !this.WriteFlockCurves(this.currentFlock) ) {
                    return false;
                }

                return this.CommitFlock();
            }
        }

        public bool CommitFlock() => this.WriteHoldingRegister(RegistersV150.MBREG_FLOCK_SAVE_COMMIT, 1);

        /// <summary>
        /// Registers are written one by one in this order and the chain stops at the first failure,
        /// leaving later header fields unwritten.
        /// </summary>
        private bool WriteFlockHeader(Flock flock) =>
            this.WriteHoldingRegister(RegistersV150.MBREG_FLOCK_HEADER_NUMBER, flock.Number) &&
            this.WriteFlockName(flock.Title) &&
            this.WriteHoldingRegister(RegistersV150.MBREG_FLOCK_HEADER_USECURVES, flock.UseCurves) &&
            this.WriteHoldingRegister(RegistersV150.MBREG_FLOCK_HEADER_USEBOTHGENDERS, flock.UseBothGenders) &&
            this.WriteHoldingRegister(RegistersV150.MBREG_FLOCK_HEADER_WEIGHFROM, flock.WeighFromHour) &&
            this.WriteHoldingRegister(RegistersV150.MBREG_FLOCK_HEADER_WEIGHTILL, flock.WeighTillHour);

        /// <summary>
        /// The title is right-aligned and space-padded to MaxFlockNameLength and written as
        /// big-endian pairs from TITLE_1; the raw title is stored on currentFlock only after the
        /// write succeeded.
        /// </summary>
        private bool WriteFlockName(string name) {
            var data = ConvertNameToArray(name, Flock.MaxFlockNameLength);
            var values = ByteArrayToUshort(data);
            var result = this.WriteHoldingRegisters(RegistersV150.MBREG_FLOCK_HEADER_TITLE_1, values);
            if ( result ) {
                this.currentFlock.SetRawTitle(data);
            }

            return result;
        }

        /// <summary>
        /// Day and weight values go to four separate 30-register blocks: female days, female
        /// weights, male days, male weights, in that order.
        /// </summary>
        private bool WriteFlockCurves(Flock flock) {
            var female = this.NormalizeCurve(flock.GetFemaleCurve());
            var male = this.NormalizeCurve(flock.GetMaleCurve());

            var femaleDays = female.Select(s => s.Day);
            var femaleWeights = female.Select(s => s.WeightInGrams);

            var maleDays = male.Select(s => s.Day);
            var maleWeights = male.Select(s => s.WeightInGrams);

            return
                this.WriteHoldingRegisters(RegistersV150.MBREG_FLOCK_CURVE_F_DAY_1, femaleDays) &&
                this.WriteHoldingRegisters(RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_1, femaleWeights) &&
                this.WriteHoldingRegisters(RegistersV150.MBREG_FLOCK_CURVE_M_DAY_1, maleDays) &&
                this.WriteHoldingRegisters(RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_1, maleWeights);
        }

        /// <summary>
        /// Returns exactly thirty points: 33 points lose the last 3, 25 points get 5 default
        /// CurvePoint objects appended at the end.
        /// </summary>
        private ICollection<CurvePoint> NormalizeCurve(IEnumerable<CurvePoint> curve) {
            var result = curve.ToList();
            var current = result.Count;
            if ( current > REQUIRED_CURVE_POINTS_COUNT ) {
                result.RemoveRange(REQUIRED_CURVE_POINTS_COUNT, current - REQUIRED_CURVE_POINTS_COUNT);
            } else if ( current < REQUIRED_CURVE_POINTS_COUNT ) {
                var toInsert = new List<CurvePoint>();
                for ( var i = current; i < REQUIRED_CURVE_POINTS_COUNT; i++ ) {
                    toInsert.Add(new CurvePoint());
                }

                result.InsertRange(current, toInsert);
            }

            return result;
        }

        public bool IsStarted { get; private set; }

        public bool IsWaiting { get; private set; }

        public bool IsPaused { get; private set; }

        /// <summary>
        /// V111 gives the number from bytes 8 and 9; other versions give the digit string of all ID
        /// bytes. Neither form reads the device, so the value reflects the last decode or
        /// successful name write.
        /// </summary>
        public string ScaleName {
            get {
                string name;
                if ( this.Version == Version.V111 ) {
                    name = this.GetScaleNameForVersion111();
                } else {
                    name = this.GetScaleNameForVersion15X();
                }

                return name;
            }
        }

        public DateTime CurrentDateTime { get; private set; }

        public Types.Weighing Weighing { get; private set; }

        /// <summary>
        /// Checked in order: not started is STOPPED even when waiting or paused flags are set, and
        /// waiting wins over paused.
        /// </summary>
        public WeighingStatus Status {
            get {
                if ( !this.IsStarted ) {
                    return WeighingStatus.STOPPED;
                }

                if ( this.IsWaiting ) {
                    return WeighingStatus.WAITING;
                }

                if ( this.IsPaused ) {
                    return WeighingStatus.PAUSED;
                }

                return WeighingStatus.STARTED;
            }
        }

        /// <summary>
        /// Set from the curve day shift register and compared with the day number by DailyGainM and
        /// DailyGainF.
        /// </summary>
        public int CurveDayShift { get; private set; }

        public bool UseBothGenders { get; private set; }

        public Syvilin.Bat.Common.Sample.Statistics.Statistics StatisticsMale => this.statisticsBuilderM.Statistics;

        public Syvilin.Bat.Common.Sample.Statistics.Statistics StatisticsFemale => this.statisticsBuilderF.Statistics;

        /// <summary>
        /// Zero when the archived day number equals CurveDayShift; otherwise the current average
        /// minus LastAverage, both already divided by 1000.
        /// </summary>
        public float DailyGainM {
            get {
                if ( this.statisticsBuilderM.Statistics.DayNumber == this.CurveDayShift ) {
                    return 0f;
                }

                return this.statisticsBuilderM.Statistics.Average - this.statisticsBuilderM.Statistics.LastAverage;
            }
        }

        public float DailyGainF {
            get {
                if ( this.statisticsBuilderF.Statistics.DayNumber == this.CurveDayShift ) {
                    return 0f;
                }

                return this.statisticsBuilderF.Statistics.Average - this.statisticsBuilderF.Statistics.LastAverage;
            }
        }

        /// <summary>
        /// Marks a block for statistics or sample processing before decoding each register.
        /// Decoding stops at the first register that fails, leaving earlier values applied and
        /// skipping the post-processing.
        /// </summary>
        private bool DecodeRegisters(ushort address, IEnumerable<ushort> registers) {
            var current = address;
            var statisticsDecoded = false;
            var birdSamplesDecoded = false;
            var values = registers as ushort[] ?? registers.ToArray();
            foreach ( var value in values ) {
                statisticsDecoded |= IsStatisticsRegister(current);
                birdSamplesDecoded |= IsBirdSampleRegister(current);
                if ( !this.DecodeRegister(current, value) ) {
                    return false;
                }

                current++;
            }

            if ( statisticsDecoded ) {
                this.ProcessStatistics();
            }

            if ( birdSamplesDecoded ) {
                this.ProcessBirdSampleRegister(address, values);
            }

            return true;
        }

        /// <summary>
        /// Updates Version first, then for V111 maps config addresses to V150 ones so the V150
        /// switch below decodes them. V153 and later route sample addresses to the bird sample
        /// decoder; every other address falls to the V150 switch, where unknown addresses fail.
        /// </summary>
        private bool DecodeRegister(ushort address, ushort value) {
            if ( address == (ushort) RegistersV150.MBREG_CONFIG_VERSION ) {
                // The register holds the version as hex digits, so 0x153 becomes V153. Any value
                // not listed becomes V199.
                switch ( value ) {
                    case 0x111:
                        this.Version = Version.V111;
                        break;
                    case 0x150:
                        this.Version = Version.V150;
                        break;
                    case 0x153:
                        this.Version = Version.V153;
                        break;
                    case 0x160:
                        this.Version = Version.V160;
                        break;
                    default:
                        this.Version = Version.V199;
                        break;
                }
            }

            if ( this.Version == Version.V111 && address <= (ushort) RegistersV150.MBREG_CONFIG_CORRECTION_CORRECTION ) {
                switch ( (RegistersV111) address ) {
                    case RegistersV111.MBREG_CONFIG_WS_RUNNING:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_RUNNING;
                        break;
                    case RegistersV111.MBREG_CONFIG_WS_WAITING:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_WAITING;
                        break;
                    case RegistersV111.MBREG_CONFIG_WS_USEFLOCK:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_USEFLOCK;
                        break;
                    case RegistersV111.MBREG_CONFIG_WS_CURRENTFLOCK:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_CURRENTFLOCK;
                        break;
                    case RegistersV111.MBREG_CONFIG_WS_CURVEDAYSHIFT:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_CURVEDAYSHIFT;
                        break;
                    case RegistersV111.MBREG_CONFIG_WS_DATETIME_HOUR:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_DATETIME_HOUR;
                        break;
                    case RegistersV111.MBREG_CONFIG_WS_DATETIME_MIN:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_DATETIME_MIN;
                        break;
                    case RegistersV111.MBREG_CONFIG_WS_DATETIME_DAY:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_DATETIME_DAY;
                        break;
                    case RegistersV111.MBREG_CONFIG_WS_DATETIME_MONTH:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_DATETIME_MONTH;
                        break;
                    case RegistersV111.MBREG_CONFIG_WS_DATETIME_YEAR:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_DATETIME_YEAR;
                        break;
                    case RegistersV111.MBREG_CONFIG_WS_QW_USEBOTHGENDERS:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_QW_USEBOTHGENDERS;
                        break;
                    case RegistersV111.MBREG_CONFIG_WS_QW_INITIALWFEMALES:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_QW_INITIALWFEMALES;
                        break;
                    case RegistersV111.MBREG_CONFIG_WS_QW_INITIALWMALES:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_QW_INITIALWMALES;
                        break;
                    case RegistersV111.MBREG_CONFIG_WS_UNIFORMITYRANGE:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_UNIFORMITYRANGE;
                        break;
                    case RegistersV111.MBREG_CONFIG_WS_ONLINE:
                        address = (ushort) RegistersV150.MBREG_CONFIG_WS_ONLINE;
                        break;
                    case RegistersV111.MBREG_CONFIG_RS485_ADDRESS:
                        address = (ushort) RegistersV150.MBREG_CONFIG_RS485_ADDRESS;
                        break;
                    case RegistersV111.MBREG_CONFIG_RS485_SPEED_HI:
                        address = (ushort) RegistersV150.MBREG_CONFIG_RS485_SPEED_HI;
                        break;
                    case RegistersV111.MBREG_CONFIG_RS485_SPEED_LO:
                        address = (ushort) RegistersV150.MBREG_CONFIG_RS485_SPEED_LO;
                        break;
                    case RegistersV111.MBREG_CONFIG_RS485_PARITY:
                        address = (ushort) RegistersV150.MBREG_CONFIG_RS485_PARITY;
                        break;
                    case RegistersV111.MBREG_CONFIG_RS485_REPLYDELAY:
                        address = (ushort) RegistersV150.MBREG_CONFIG_RS485_REPLYDELAY;
                        break;
                    case RegistersV111.MBREG_CONFIG_RS485_SILENTINTERVAL:
                        address = (ushort) RegistersV150.MBREG_CONFIG_RS485_SILENTINTERVAL;
                        break;
                    case RegistersV111.MBREG_CONFIG_RS485_PROTOCOL:
                        address = (ushort) RegistersV150.MBREG_CONFIG_RS485_PROTOCOL;
                        break;
                    case RegistersV111.MBREG_CONFIG_HISTOGRAMRANGE:
                        address = (ushort) RegistersV150.MBREG_CONFIG_HISTOGRAMRANGE;
                        break;
                    case RegistersV111.MBREG_CONFIG_UNIFORMITYRANGE:
                        address = (ushort) RegistersV150.MBREG_CONFIG_UNIFORMITYRANGE;
                        break;
                    case RegistersV111.MBREG_CONFIG_ID:
                        this.DecodeScaleNameForVersion111(value);
                        return true;
                    case RegistersV111.MBREG_CONFIG_MARGIN_ABOVE_FEMALES:
                        address = (ushort) RegistersV150.MBREG_CONFIG_MARGIN_ABOVE_FEMALES;
                        break;
                    case RegistersV111.MBREG_CONFIG_MARGIN_BELOW_FEMALES:
                        address = (ushort) RegistersV150.MBREG_CONFIG_MARGIN_BELOW_FEMALES;
                        break;
                    case RegistersV111.MBREG_CONFIG_MARGIN_ABOVE_MALES:
                        address = (ushort) RegistersV150.MBREG_CONFIG_MARGIN_ABOVE_MALES;
                        break;
                    case RegistersV111.MBREG_CONFIG_MARGIN_BELOW_MALES:
                        address = (ushort) RegistersV150.MBREG_CONFIG_MARGIN_BELOW_MALES;
                        break;
                    case RegistersV111.MBREG_CONFIG_FILTER:
                        address = (ushort) RegistersV150.MBREG_CONFIG_FILTER;
                        break;
                    case RegistersV111.MBREG_CONFIG_STABILIZATIONRANGE:
                        address = (ushort) RegistersV150.MBREG_CONFIG_STABILIZATIONRANGE;
                        break;
                    case RegistersV111.MBREG_CONFIG_STABILIZATIONTIME:
                        address = (ushort) RegistersV150.MBREG_CONFIG_STABILIZATIONTIME;
                        break;
                    case RegistersV111.MBREG_CONFIG_AUTOMODE:
                        address = (ushort) RegistersV150.MBREG_CONFIG_AUTOMODE;
                        break;
                    case RegistersV111.MBREG_CONFIG_JUMPMODE:
                        address = (ushort) RegistersV150.MBREG_CONFIG_JUMPMODE;
                        break;
                    case RegistersV111.MBREG_CONFIG_UNITS:
                        address = (ushort) RegistersV150.MBREG_CONFIG_UNITS;
                        break;
                    case RegistersV111.MBREG_CONFIG_BACKLIGHT:
                        address = (ushort) RegistersV150.MBREG_CONFIG_BACKLIGHT;
                        break;
                    case RegistersV111.MBREG_CONFIG_COMPARISONFLOCK:
                        address = (ushort) RegistersV150.MBREG_CONFIG_COMPARISONFLOCK;
                        break;
                    case RegistersV111.MBREG_CONFIG_CORRECTION_DAY1:
                        address = (ushort) RegistersV150.MBREG_CONFIG_CORRECTION_DAY1;
                        break;
                    case RegistersV111.MBREG_CONFIG_CORRECTION_DAY2:
                        address = (ushort) RegistersV150.MBREG_CONFIG_CORRECTION_DAY2;
                        break;
                    case RegistersV111.MBREG_CONFIG_CORRECTION_CORRECTION:
                        address = (ushort) RegistersV150.MBREG_CONFIG_CORRECTION_CORRECTION;
                        break;
                    // A V111 config address without a mapping is accepted and ignored so that a
                    // V111 block read does not fail on it.
                    default:
                        return true;
                }
            }

            // Addresses from the first sample register up are never decoded by the V150 switch on
            // these versions; those outside the sample range are accepted and ignored.
            if ( this.Version >= Version.V153 && address >= (ushort) RegistersV153.MBREG_RESULTS_SAMPLE_FIRST ) {
                if ( IsBirdSampleRegister(address) ) {
                    // This runs for each sample register and issues its own reads, plus a flock
                    // read when a flock is in use, so decoding a sample block makes further device
                    // calls and can replace currentFlock.
                    var useBothGender = this.CheckUseBothGender();
                    this.DecodeBirdSampleRegister(value, (RegistersV153) address, useBothGender);
                }

                return true;
            }

            DateTimeOffset date;
            switch ( (RegistersV150) address ) {
                case RegistersV150.MBREG_CONFIG_VERSION:
                case RegistersV150.MBREG_CONFIG_BUILD:
                case RegistersV150.MBREG_CONFIG_HWVERSION:
                    return true;
                case RegistersV150.MBREG_CONFIG_ID_0:
                case RegistersV150.MBREG_CONFIG_ID_1:
                case RegistersV150.MBREG_CONFIG_ID_2:
                case RegistersV150.MBREG_CONFIG_ID_3:
                case RegistersV150.MBREG_CONFIG_ID_4:
                    // Each ID register carries two ASCII characters, high byte first. Only digits
                    // and spaces pass; a register at ID_2 fills bytes 4 and 5.
                    var idMsb = GetWordMsb(value);
                    var idLsb = GetWordLsb(value);
                    if ( !CheckIdLetter(idMsb) || !CheckIdLetter(idLsb) ) {
                        this.logger.Debug($"Decode name failed. Value: {value}");
                        return false;
                    }

                    var idIndex = 2 * (address - (ushort) RegistersV150.MBREG_CONFIG_ID_0);
                    this.identificationNumber[idIndex] = idMsb;
                    this.identificationNumber[idIndex + 1] = idLsb;
                    return true;
                case RegistersV150.MBREG_CONFIG_LANGUAGE:
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_RUNNING:
                    this.IsStarted = value > 0;
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_WAITING:
                    this.IsWaiting = value > 0;
                    this.Weighing.WaitingForStart = value;
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_USEFLOCK:
                    this.Weighing.UseFlock = value;
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_CURRENTFLOCK:
                    this.Weighing.FlockNumber = value;
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_CURVEDAYSHIFT:
                    // A value outside 0 to CurveDayMaximum fails the block; an accepted value sets
                    // both CurveDayShift and the initial day number of the weighing parameters.
                    if ( !CheckRange(value, 0, RegisterConstants.CurveDayMaximum) ) {
                        this.logger.Debug($"Decode curve day shift failed. Value: {value}");
                        return false;
                    }

                    this.CurveDayShift = value;
                    this.Weighing.WeighingParameters.InitialDayNumber = value;
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_DATETIME_HOUR:
                    // The delayed start is rebuilt one field per register through SetDateTime,
                    // starting from DateTime.MinValue when it was null.
                    this.Weighing.WeighingParameters.DelayedStart = SetHour(this.Weighing.WeighingParameters.DelayedStart, value);
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_DATETIME_MIN:
                    this.Weighing.WeighingParameters.DelayedStart = SetMinute(this.Weighing.WeighingParameters.DelayedStart, value);
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_DATETIME_DAY:
                    this.Weighing.WeighingParameters.DelayedStart = SetDay(this.Weighing.WeighingParameters.DelayedStart, value);
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_DATETIME_MONTH:
                    this.Weighing.WeighingParameters.DelayedStart = SetMonth(this.Weighing.WeighingParameters.DelayedStart, value);
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_DATETIME_YEAR:
                    this.Weighing.WeighingParameters.DelayedStart = SetYear(this.Weighing.WeighingParameters.DelayedStart, value);
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_QW_USEBOTHGENDERS:
                    this.UseBothGenders = value > 0;
                    this.Weighing.UseBothGenders = value;
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_QW_INITIALWFEMALES:
                    this.Weighing.WeighingParameters.InitialWeightFemalesInGrams = value;
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_QW_INITIALWMALES:
                    this.Weighing.WeighingParameters.InitialWeightMalesInGrams = value;
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_UNIFORMITYRANGE:
                    return true;
                case RegistersV150.MBREG_CONFIG_WS_ONLINE:
                    this.Weighing.Online = value;
                    return true;
                case RegistersV150.MBREG_CONFIG_RS485_ADDRESS:
                case RegistersV150.MBREG_CONFIG_RS485_SPEED_HI:
                case RegistersV150.MBREG_CONFIG_RS485_SPEED_LO:
                case RegistersV150.MBREG_CONFIG_RS485_PARITY:
                case RegistersV150.MBREG_CONFIG_RS485_REPLYDELAY:
                case RegistersV150.MBREG_CONFIG_RS485_SILENTINTERVAL:
                case RegistersV150.MBREG_CONFIG_RS485_PROTOCOL:
                    return true;
                case RegistersV150.MBREG_CONFIG_MARGIN_ABOVE_FEMALES:
                    this.Configuration.SavingParameters.MarginAboveFemales = (Percent) (double) value;
                    return true;
                case RegistersV150.MBREG_CONFIG_MARGIN_BELOW_FEMALES:
                    this.Configuration.SavingParameters.MarginBelowFemales = (Percent) (double) value;
                    return true;
                case RegistersV150.MBREG_CONFIG_MARGIN_ABOVE_MALES:
                    this.Configuration.SavingParameters.MarginAboveMales = (Percent) (double) value;
                    return true;
                case RegistersV150.MBREG_CONFIG_MARGIN_BELOW_MALES:
                    this.Configuration.SavingParameters.MarginBelowMales = (Percent) (double) value;
                    return true;
                case RegistersV150.MBREG_CONFIG_FILTER:
                    this.Configuration.SavingParameters.Filter = value;
                    return true;
                case RegistersV150.MBREG_CONFIG_STABILIZATIONRANGE:
                    this.Configuration.SavingParameters.StabilizationRange = RegisterConstants.GetStabilizationRangeFromRaw(value);
                    return true;
                case RegistersV150.MBREG_CONFIG_STABILIZATIONTIME:
                    this.Configuration.SavingParameters.StabilizationTime = value;
                    return true;
                case RegistersV150.MBREG_CONFIG_AUTOMODE:
                    this.Configuration.SavingParameters.AutoMode = RegisterConstants.GetAutoMode(value);
                    return true;
                case RegistersV150.MBREG_CONFIG_JUMPMODE:
                    this.Configuration.SavingParameters.JumpMode = RegisterConstants.GetJumpMode(value);
                    return true;
                case RegistersV150.MBREG_CONFIG_UNITS:
                    this.Configuration.WeightUnit = RegisterConstants.GetWeightUnit(value);
                    return true;
                case RegistersV150.MBREG_CONFIG_HISTOGRAMRANGE:
                    this.Configuration.StatisticParameters.HistogramRange = (Percent) (double) value;
                    return true;
                case RegistersV150.MBREG_CONFIG_UNIFORMITYRANGE:
                    this.Configuration.StatisticParameters.UniformityRange = (Percent) (double) value;
                    // The uniformity range also feeds both statistics builders, where
                    // CalcUniformity uses it when no real uniformity is reported.
                    this.statisticsBuilderM.UniformityRange = value;
                    this.statisticsBuilderF.UniformityRange = value;
                    return true;
                case RegistersV150.MBREG_CONFIG_BACKLIGHT:
                case RegistersV150.MBREG_CONFIG_COMPARISONFLOCK:
                case RegistersV150.MBREG_CONFIG_CORRECTION_DAY1:
                case RegistersV150.MBREG_CONFIG_CORRECTION_DAY2:
                case RegistersV150.MBREG_CONFIG_CORRECTION_CORRECTION:
                    return true;
                case RegistersV150.MBREG_FLOCK_HEADER_NUMBER:
                    this.currentFlock.Number = (byte) value;
                    return true;
                case RegistersV150.MBREG_FLOCK_HEADER_TITLE_1:
                case RegistersV150.MBREG_FLOCK_HEADER_TITLE_2:
                case RegistersV150.MBREG_FLOCK_HEADER_TITLE_3:
                case RegistersV150.MBREG_FLOCK_HEADER_TITLE_4:
                    // Title characters may be digits, spaces or uppercase A to Z. TITLE_3 fills
                    // raw title bytes 4 and 5.
                    var titleMsb = GetWordMsb(value);
                    var titleLsb = GetWordLsb(value);
                    if ( !CheckFlockNameLetter(titleMsb) || !CheckFlockNameLetter(titleLsb) ) {
                        this.logger.Debug($"Decode flock title failed. Value: {value}");
                        return false;
                    }

                    var titleIndex = 2 * (address - (ushort) RegistersV150.MBREG_FLOCK_HEADER_TITLE_1);
                    this.currentFlock.GetRawTitle()[titleIndex] = titleMsb;
                    this.currentFlock.GetRawTitle()[titleIndex + 1] = titleLsb;
                    return true;
                case RegistersV150.MBREG_FLOCK_HEADER_USECURVES:
                    this.currentFlock.UseCurves = value;
                    return true;
                case RegistersV150.MBREG_FLOCK_HEADER_USEBOTHGENDERS:
                    this.currentFlock.UseBothGenders = value;
                    return true;
                case RegistersV150.MBREG_FLOCK_HEADER_WEIGHFROM:
                    this.currentFlock.WeighFromHour = (byte) value;
                    return true;
                case RegistersV150.MBREG_FLOCK_HEADER_WEIGHTILL:
                    this.currentFlock.WeighTillHour = (byte) value;
                    return true;
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_1:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_2:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_3:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_4:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_5:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_6:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_7:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_8:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_9:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_10:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_11:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_12:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_13:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_14:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_15:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_16:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_17:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_18:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_19:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_20:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_21:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_22:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_23:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_24:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_25:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_26:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_27:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_28:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_29:
                case RegistersV150.MBREG_FLOCK_CURVE_F_DAY_30:
                    // Offset from the first day register selects the curve point: F_DAY_4 sets
                    // point index 3.
                    this.currentFlock.GetFemaleCurve()[address - (ushort) RegistersV150.MBREG_FLOCK_CURVE_F_DAY_1].Day = value;
                    return true;
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_1:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_2:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_3:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_4:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_5:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_6:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_7:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_8:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_9:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_10:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_11:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_12:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_13:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_14:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_15:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_16:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_17:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_18:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_19:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_20:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_21:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_22:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_23:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_24:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_25:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_26:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_27:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_28:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_29:
                case RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_30:
                    this.currentFlock.GetFemaleCurve()[address - (ushort) RegistersV150.MBREG_FLOCK_CURVE_F_WEIGHT_1].WeightInGrams = value;
                    return true;
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_1:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_2:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_3:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_4:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_5:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_6:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_7:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_8:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_9:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_10:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_11:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_12:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_13:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_14:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_15:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_16:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_17:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_18:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_19:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_20:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_21:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_22:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_23:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_24:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_25:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_26:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_27:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_28:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_29:
                case RegistersV150.MBREG_FLOCK_CURVE_M_DAY_30:
                    this.currentFlock.GetMaleCurve()[address - (ushort) RegistersV150.MBREG_FLOCK_CURVE_M_DAY_1].Day = value;
                    return true;
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_1:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_2:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_3:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_4:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_5:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_6:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_7:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_8:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_9:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_10:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_11:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_12:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_13:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_14:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_15:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_16:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_17:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_18:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_19:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_20:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_21:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_22:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_23:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_24:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_25:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_26:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_27:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_28:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_29:
                case RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_30:
                    this.currentFlock.GetMaleCurve()[address - (ushort) RegistersV150.MBREG_FLOCK_CURVE_M_WEIGHT_1].WeightInGrams = value;
                    return true;
                case RegistersV150.MBREG_DATETIME_DAY:
                    if ( !CheckRange(value, 1, 31) ) {
                        this.logger.Debug($"Decode date & time: DAY failed. Value: {value}");
                        return false;
                    }

                    // The DateTime is rebuilt one field at a time. The day, read first, starts it in
                    // January of a leap year, which holds every day number, so that the month and
                    // year read after it can make any valid date.
                    this.CurrentDateTime = new DateTime(LEAP_YEAR, 1, value, this.CurrentDateTime.Hour, this.CurrentDateTime.Minute, 0);
                    return true;
                case RegistersV150.MBREG_DATETIME_MONTH:
                    if ( !CheckRange(value, 1, 12) ) {
                        this.logger.Debug($"Decode date & time: MONTH failed. Value: {value}");
                        return false;
                    }

                    // The month is applied to the year and day built so far, so a day above the
                    // month's length makes the DateTime constructor throw.
                    this.CurrentDateTime = new DateTime(this.CurrentDateTime.Year, value, this.CurrentDateTime.Day, this.CurrentDateTime.Hour, this.CurrentDateTime.Minute, 0);
                    return true;
                case RegistersV150.MBREG_DATETIME_YEAR:
                    if ( !CheckRange(value, 1, 3000) ) {
                        this.logger.Debug($"Decode date & time: YEAR failed. Value: {value}");
                        return false;
                    }

                    this.CurrentDateTime = new DateTime(value, this.CurrentDateTime.Month, this.CurrentDateTime.Day, this.CurrentDateTime.Hour, this.CurrentDateTime.Minute, 0);
                    return true;
                case RegistersV150.MBREG_DATETIME_HOUR:
                    if ( !CheckRange(value, 0, 23) ) {
                        this.logger.Debug($"Decode date & time: HOUR failed. Value: {value}");
                        return false;
                    }

                    this.CurrentDateTime = new DateTime(this.CurrentDateTime.Year, this.CurrentDateTime.Month, this.CurrentDateTime.Day, value, this.CurrentDateTime.Minute, 0);
                    return true;
                case RegistersV150.MBREG_DATETIME_MIN:
                    if ( !CheckRange(value, 0, 59) ) {
                        this.logger.Debug($"Decode date & time: MINUTE failed. Value: {value}");
                        return false;
                    }

                    this.CurrentDateTime = new DateTime(this.CurrentDateTime.Year, this.CurrentDateTime.Month, this.CurrentDateTime.Day, this.CurrentDateTime.Hour, value, 0);
                    return true;
                case RegistersV150.MBREG_WEIGHING_PAUSE:
                    this.IsPaused = value > 0;
                    return true;
                case RegistersV150.MBREG_RESULTS_DAYNUMBER:
                    if ( !CheckRange(value, 0, RegisterConstants.CurveDayMaximum) ) {
                        this.logger.Debug($"Decode weighing day number failed. Value: {value}");
                        return false;
                    }

                    // Both genders share one archived day, so the same day number goes to both
                    // builders.
                    this.statisticsBuilderM.Statistics.DayNumber = value;
                    this.statisticsBuilderF.Statistics.DayNumber = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_DATETIME_DAY:
                    if ( !CheckRange(value, 1, 31) ) {
                        this.logger.Debug($"Decode weighing day failed. Value: {value}");
                        return false;
                    }

                    // DateOfTheDay starts at a default year below MINIMUM_YEAR, so the year is
                    // lifted while the other fields are filled in before the year register is
                    // decoded. The day, read first, starts the date in January of a leap year,
                    // which holds every day number, as in the clock's decoding.
                    date = this.statisticsBuilderM.Statistics.DateOfTheDay;
                    this.statisticsBuilderM.Statistics.DateOfTheDay = new DateTime(LEAP_YEAR, 1, value, date.Hour, date.Minute, 0);
                    date = this.statisticsBuilderF.Statistics.DateOfTheDay;
                    this.statisticsBuilderF.Statistics.DateOfTheDay = new DateTime(LEAP_YEAR, 1, value, date.Hour, date.Minute, 0);
                    return true;
                case RegistersV150.MBREG_RESULTS_DATETIME_MONTH:
                    if ( !CheckRange(value, 1, 12) ) {
                        this.logger.Debug($"Decode weighing month failed. Value: {value}");
                        return false;
                    }

                    date = this.statisticsBuilderM.Statistics.DateOfTheDay;
                    // GetYearOrDefault keeps the year at MINIMUM_YEAR or above while the other
                    // fields are rebuilt.
                    this.statisticsBuilderM.Statistics.DateOfTheDay = new DateTime(GetYearOrDefault(date.Year), value, date.Day, date.Hour, date.Minute, 0);
                    date = this.statisticsBuilderF.Statistics.DateOfTheDay;
                    this.statisticsBuilderF.Statistics.DateOfTheDay = new DateTime(GetYearOrDefault(date.Year), value, date.Day, date.Hour, date.Minute, 0);
                    return true;
                case RegistersV150.MBREG_RESULTS_DATETIME_YEAR:
                    if ( !CheckRange(value, 1, 3000) ) {
                        this.logger.Debug($"Decode weighing year failed. Value: {value}");
                        return false;
                    }

                    date = this.statisticsBuilderM.Statistics.DateOfTheDay;
                    this.statisticsBuilderM.Statistics.DateOfTheDay = new DateTime(GetYearOrDefault(value), date.Month, date.Day, date.Hour, date.Minute, 0);
                    date = this.statisticsBuilderF.Statistics.DateOfTheDay;
                    this.statisticsBuilderF.Statistics.DateOfTheDay = new DateTime(GetYearOrDefault(value), date.Month, date.Day, date.Hour, date.Minute, 0);
                    return true;
                case RegistersV150.MBREG_RESULTS_DATETIME_HOUR:
                    if ( !CheckRange(value, 0, 23) ) {
                        this.logger.Debug($"Decode weighing hour failed. Value: {value}");
                        return false;
                    }

                    date = this.statisticsBuilderM.Statistics.DateOfTheDay;
                    this.statisticsBuilderM.Statistics.DateOfTheDay = new DateTime(GetYearOrDefault(date.Year), date.Month, date.Day, value, date.Minute, 0);
                    date = this.statisticsBuilderF.Statistics.DateOfTheDay;
                    this.statisticsBuilderF.Statistics.DateOfTheDay = new DateTime(GetYearOrDefault(date.Year), date.Month, date.Day, value, date.Minute, 0);
                    return true;
                case RegistersV150.MBREG_RESULTS_DATETIME_MIN:
                    if ( !CheckRange(value, 0, 59) ) {
                        this.logger.Debug($"Decode weighing minute failed. Value: {value}");
                        return false;
                    }

                    date = this.statisticsBuilderM.Statistics.DateOfTheDay;
                    this.statisticsBuilderM.Statistics.DateOfTheDay = new DateTime(GetYearOrDefault(date.Year), date.Month, date.Day, date.Hour, value, 0);
                    date = this.statisticsBuilderF.Statistics.DateOfTheDay;
                    this.statisticsBuilderF.Statistics.DateOfTheDay = new DateTime(GetYearOrDefault(date.Year), date.Month, date.Day, date.Hour, value, 0);
                    return true;
                case RegistersV150.MBREG_RESULTS_STAT_F_XSUM_HI:
                    // Hi and Lo halves are kept separately and combined into one 32-bit value only
                    // when CalcStatistics reads XSum.Float.
                    this.statisticsBuilderF.XSum.Msb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_STAT_F_XSUM_LO:
                    this.statisticsBuilderF.XSum.Lsb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_STAT_F_X2SUM_HI:
                    this.statisticsBuilderF.X2Sum.Msb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_STAT_F_X2SUM_LO:
                    this.statisticsBuilderF.X2Sum.Lsb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_STAT_F_COUNT:
                    this.statisticsBuilderF.Statistics.Count = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_STAT_M_XSUM_HI:
                    this.statisticsBuilderM.XSum.Msb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_STAT_M_XSUM_LO:
                    this.statisticsBuilderM.XSum.Lsb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_STAT_M_X2SUM_HI:
                    this.statisticsBuilderM.X2Sum.Msb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_STAT_M_X2SUM_LO:
                    this.statisticsBuilderM.X2Sum.Lsb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_STAT_M_COUNT:
                    this.statisticsBuilderM.Statistics.Count = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_HIST_F_CENTER_HI:
                    this.statisticsBuilderF.HistogramCenter.Msb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_HIST_F_CENTER_LO:
                    this.statisticsBuilderF.HistogramCenter.Lsb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_HIST_F_STEP_HI:
                    this.statisticsBuilderF.HistogramStep.Msb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_HIST_F_STEP_LO:
                    this.statisticsBuilderF.HistogramStep.Lsb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_1:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_2:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_3:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_4:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_5:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_6:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_7:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_8:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_9:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_10:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_11:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_12:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_13:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_14:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_15:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_16:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_17:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_18:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_19:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_20:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_21:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_22:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_23:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_24:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_25:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_26:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_27:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_28:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_29:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_30:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_31:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_32:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_33:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_34:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_35:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_36:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_37:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_38:
                case RegistersV150.MBREG_RESULTS_HIST_F_COUNT_39:
                    // Offset from COUNT_1 indexes the 39-entry histogram: COUNT_1 is bin 0,
                    // COUNT_39 is bin 38.
                    this.statisticsBuilderF.Histogram[address - (ushort) RegistersV150.MBREG_RESULTS_HIST_F_COUNT_1] = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_HIST_M_CENTER_HI:
                    this.statisticsBuilderM.HistogramCenter.Msb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_HIST_M_CENTER_LO:
                    this.statisticsBuilderM.HistogramCenter.Lsb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_HIST_M_STEP_HI:
                    this.statisticsBuilderM.HistogramStep.Msb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_HIST_M_STEP_LO:
                    this.statisticsBuilderM.HistogramStep.Lsb = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_1:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_2:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_3:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_4:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_5:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_6:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_7:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_8:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_9:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_10:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_11:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_12:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_13:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_14:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_15:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_16:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_17:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_18:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_19:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_20:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_21:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_22:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_23:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_24:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_25:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_26:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_27:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_28:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_29:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_30:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_31:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_32:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_33:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_34:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_35:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_36:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_37:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_38:
                case RegistersV150.MBREG_RESULTS_HIST_M_COUNT_39:
                    this.statisticsBuilderM.Histogram[address - (ushort) RegistersV150.MBREG_RESULTS_HIST_M_COUNT_1] = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_LASTAVERAGE_F:
                    // Stored divided by 1000, the same scale CalcStatistics uses for Average, so
                    // DailyGain subtracts values in matching units.
                    this.statisticsBuilderF.Statistics.LastAverage = value / 1000f;
                    return true;
                case RegistersV150.MBREG_RESULTS_LASTAVERAGE_M:
                    this.statisticsBuilderM.Statistics.LastAverage = value / 1000f;
                    return true;
                case RegistersV150.MBREG_RESULTS_TARGETWEIGHT_F:
                    this.statisticsBuilderF.Statistics.Target = value / 1000f;
                    return true;
                case RegistersV150.MBREG_RESULTS_TARGETWEIGHT_M:
                    this.statisticsBuilderM.Statistics.Target = value / 1000f;
                    return true;
                case RegistersV150.MBREG_RESULTS_REALUNIFORMITYUSED:
                    // One register sets the flag for both genders; when it is set, CalcStatistics
                    // takes RealUniformity instead of computing one.
                    this.statisticsBuilderF.IsRealUniformity = value > 0;
                    this.statisticsBuilderM.IsRealUniformity = value > 0;
                    return true;
                case RegistersV150.MBREG_RESULTS_REALUNIFORMITY_F:
                    this.statisticsBuilderF.RealUniformity = value;
                    return true;
                case RegistersV150.MBREG_RESULTS_REALUNIFORMITY_M:
                    this.statisticsBuilderM.RealUniformity = value;
                    return true;
                case RegistersV150.MBREG_CAL_ZEROCAL_HI:
                case RegistersV150.MBREG_CAL_ZEROCAL_LO:
                case RegistersV150.MBREG_CAL_RANGECAL_HI:
                case RegistersV150.MBREG_CAL_RANGECAL_LO:
                case RegistersV150.MBREG_CAL_RANGE_HI:
                case RegistersV150.MBREG_CAL_RANGE_LO:
                case RegistersV150.MBREG_CAL_DIVISION:
                    return true;
                default:
                    this.logger.Debug($"Decode not supported register: ({address}), Value: {value}");
                    return false;
            }
        }

        /// <summary>
        /// Example: a year of 1 becomes 1000, a year of 2024 stays 2024.
        /// </summary>
        private static int GetYearOrDefault(int year) => year < MINIMUM_YEAR ? MINIMUM_YEAR : year;

        private string GetScaleNameForVersion111() {
            if ( this.identificationNumber.Length != RegisterConstants.IdMaxLength ) {
                return string.Empty;
            }

            // Byte 8 is the high byte and byte 9 the low: 0x04 and 0xD2 give "1234".
            return (this.identificationNumber[8] << 8 | this.identificationNumber[9] & 0xFF).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Takes the low four bits of each byte, which is the digit for ASCII '0' to '9' and 0 for
        /// a space. Leading zeros are skipped and later ones kept: "    001234" gives "1234", and
        /// "12 0" gives "1200".
        /// </summary>
        private string GetScaleNameForVersion15X() {
            var builder = new StringBuilder();
            foreach ( var character in this.identificationNumber ) {
                var digit = character & 0x0F;
                builder.Append(digit != 0 || builder.Length >= 1 ? digit.ToString(CultureInfo.InvariantCulture) : string.Empty);
            }

            return builder.ToString();
        }

        /// <summary>
        /// On a little-endian host bytes[0] is the low byte, so 1234 (0x04D2) stores 0x04 at index
        /// 8 and 0xD2 at index 9, the order GetScaleNameForVersion111 reads back.
        /// </summary>
        private void DecodeScaleNameForVersion111(ushort value) {
            var bytes = BitConverter.GetBytes(value);
            this.identificationNumber[9] = bytes[0];
            this.identificationNumber[8] = bytes[1];
        }

        private static bool CheckIdLetter(byte ch) {
            if ( ch >= '0' && ch <= '9' ) {
                return true;
            }

            return ch == ASCII_SPACE;
        }

        private static bool CheckFlockNameLetter(byte ch) {
            if ( CheckIdLetter(ch) ) {
                return true;
            }

            return ch >= 'A' && ch <= 'Z';
        }

        private static bool CheckRange(ushort value, ushort min, ushort max) => value >= min && value <= max;

        private static byte GetWordLsb(ushort data) => (byte) (data & 0xFF);

        private static byte GetWordMsb(ushort data) => (byte) (data >> 8);

        /// <summary>
        /// Pairs bytes high byte first: ' ' and '1' give 0x2031. The source length must be even,
        /// since an odd length reads past the end.
        /// </summary>
        private static IEnumerable<ushort> ByteArrayToUshort(byte[] source) {
            var result = new List<ushort>();
            for ( var i = 0; i < source.Length; i += 2 ) {
                result.Add((ushort) (source[i] << 8 | source[i + 1] & 0xFF));
            }

            return result;
        }

        /// <summary>
        /// Right-aligns the ASCII bytes in a buffer of spaces: "12" with length 10 gives eight
        /// spaces then '1' and '2'. A null name gives all spaces, characters outside ASCII become
        /// '?', and a name longer than length makes CopyTo throw.
        /// </summary>
        private static byte[] ConvertNameToArray(string name, int length) {
            if ( name == null ) {
                name = string.Empty;
            }

            var result = Enumerable.Repeat(ASCII_SPACE, length).ToArray();
            var nameBytes = Encoding.ASCII.GetBytes(name);
            nameBytes.CopyTo(result, length - nameBytes.Length);
            return result;
        }

        private static DateTime SetDay(DateTime? timeStamp, int day) => SetDateTime(timeStamp, null, null, day, null, null);

        private static DateTime SetMonth(DateTime? timeStamp, int month) => SetDateTime(timeStamp, null, month, null, null, null);

        private static DateTime SetYear(DateTime? timeStamp, int year) => SetDateTime(timeStamp, year, null, null, null, null);

        private static DateTime SetHour(DateTime? timeStamp, int hour) => SetDateTime(timeStamp, null, null, null, hour, null);

        private static DateTime SetMinute(DateTime? timeStamp, int minute) => SetDateTime(timeStamp, null, null, null, null, minute);

        /// <summary>
        /// Replaces one field and keeps the rest from the existing value or DateTime.MinValue.
        /// Starting from null, setting hour 5 gives 0001-01-01 05:00.
        /// </summary>
        private static DateTime SetDateTime(DateTime? timeStamp, int? year, int? month, int? day, int? hour, int? minute) {
            var source = timeStamp ?? DateTime.MinValue;
            return CreateDateTime(year ?? source.Year, month ?? source.Month, day ?? source.Day, hour ?? source.Hour, minute ?? source.Minute);
        }

        /// <summary>
        /// Any combination DateTime rejects, such as day 31 in month 2, returns DateTime.MinValue,
        /// dropping the fields set earlier.
        /// </summary>
        private static DateTime CreateDateTime(int year, int month, int day, int hour, int minute) {
            try {
                return new DateTime(year, month, day, hour, minute, 0);
            } catch ( Exception ) {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Re-reads the use-flock and flock-number registers and the both-genders register. Without
        /// a flock the both-genders register decides; with one, the flock is read and its
        /// UseBothGenders flag decides, which also refreshes its cache entry.
        /// </summary>
        private bool CheckUseBothGender() {
            this.ReadAndDecodeRegisters(RegistersV150.MBREG_CONFIG_WS_USEFLOCK, RegistersV150.MBREG_CONFIG_WS_CURRENTFLOCK);
            this.ReadAndDecodeRegisters(RegistersV150.MBREG_CONFIG_WS_QW_USEBOTHGENDERS, RegistersV150.MBREG_CONFIG_WS_QW_USEBOTHGENDERS);
            if ( this.Weighing.UseFlock == 0 ) {
                return this.UseBothGenders;
            }

            this.ReadFlock((byte) this.Weighing.FlockNumber);
            return this.currentFlock.UseBothGenders != 0;
        }

        /// <summary>
        /// Each access builds a new sample and calls CheckUseBothGender, so it reads from the
        /// device every time. Any exception along the way returns null, and the timestamp is the
        /// date part of the female day's date.
        /// </summary>
        public StatisticSample Statistics {
            get {
                try {
                    var sample = new StatisticSample {
                        MaleData = this.GetMaleStatisticData(),
                        FemaleData = StatisticsExtension.Map(this.StatisticsFemale, this.DailyGainF),
                        DayNumber = this.StatisticsFemale.DayNumber,
                        ScaleName = this.ScaleName
                    };
                    sample.TimeStamp = this.StatisticsFemale.DateOfTheDay.Date;
                    return sample;
                } catch ( Exception ) {
                    return null;
                }
            }
        }

        private StatData GetMaleStatisticData() {
            if ( !this.CheckUseBothGender() ) {
                return null;
            }

            return StatisticsExtension.Map(this.StatisticsMale, this.DailyGainM);
        }

        public bool ReadTodayStatistics() => this.MoveArchiveToDayAndDecode(ArchiveDay.TODAY);

        /// <summary>
        /// Returns an empty list when weighing is stopped or waiting, and null when the first
        /// archived day cannot be loaded. After that, days are added until the last sample's date
        /// reaches the scale clock's date, a next-day load fails, or Statistics returns null.
        /// </summary>
        public IEnumerable<StatisticSample> ReadAllStatistics() {
            var result = new List<StatisticSample>();
            var status = this.GetWeighingStatus();
            if ( status == WeighingStatus.STOPPED || status == WeighingStatus.WAITING ) {
                this.logger.Debug($"Cannot read statistics, weighing is not running. Status: {status}");
                return result;
            }

            if ( !this.ReadFirstDayStatistics() ) {
                return null;
            }

            result.Add(this.Statistics);
            if ( !this.ReadDateTime() ) {
                this.logger.Warn("Read date time failed. Cannot continue in reading of statistics");
                return result;
            }

            // A null Statistics makes the lifted comparison false, which ends the loop.
            while ( this.Statistics?.TimeStamp.Date < this.CurrentDateTime.Date && this.ReadNextDayStatistics() ) {
                result.Add(this.Statistics);
            }

            return result;
        }

        public bool ReadFirstDayStatistics() => this.MoveArchiveToDayAndDecode(ArchiveDay.FIRST_DAY);

        public bool ReadNextDayStatistics() => this.MoveArchiveToDayAndDecode(ArchiveDay.NEXT_DAY);

        /// <summary>
        /// Inclusive range of the results block that MoveArchiveToDayAndDecode reads, used to
        /// trigger ProcessStatistics once per block.
        /// </summary>
        private static bool IsStatisticsRegister(ushort address) => address >= (ushort) RegistersV150.MBREG_RESULTS_DAYNUMBER && address <= (ushort) RegistersV150.MBREG_RESULTS_REALUNIFORMITY_M;

        private void ProcessStatistics() {
            this.statisticsBuilderM.CalcStatistics();
            this.statisticsBuilderF.CalcStatistics();
        }

        /// <summary>
        /// Collects the raw register values of one gender during decoding and turns them into
        /// Statistics in CalcStatistics. The Statistics object is created once and updated in
        /// place, so callers holding it see later recalculations.
        /// </summary>
        private class StatisticsBuilder {
            private const float MIN_AVERAGE = 0.001f;
            private const float MIN_SIGMA = 0.001f;
            private const float INV_SQRT_2_PI = 0.3989423f;
            /// <summary>
            /// Coefficients of the fifth-degree polynomial in GaussIntegral; POLY_P sets its
            /// variable t = 1 / (1 + POLY_P * x).
            /// </summary>
            private const float POLY_P = 0.2316419f;
            private const float POLY_B1 = 0.31938154f;
            private const float POLY_B2 = -0.35656378f;
            private const float POLY_B3 = 1.7814779f;
            private const float POLY_B4 = -1.8212559f;
            private const float POLY_B5 = 1.3302745f;
            private const int HISTOGRAM_STEPS_COUNT = 39;

            public StatisticsBuilder() {
                this.Statistics = new Syvilin.Bat.Common.Sample.Statistics.Statistics();
                this.XSum = new NumberBuilder();
                this.X2Sum = new NumberBuilder();
                this.HistogramCenter = new NumberBuilder();
                this.HistogramStep = new NumberBuilder();
                this.Histogram = new ushort[HISTOGRAM_STEPS_COUNT];
            }

            public Syvilin.Bat.Common.Sample.Statistics.Statistics Statistics { get; private set; }

            public NumberBuilder XSum { get; private set; }

            public NumberBuilder X2Sum { get; private set; }

            public bool IsRealUniformity { get; set; }

            public int RealUniformity { private get; set; }

            public int UniformityRange { private get; set; }

            public NumberBuilder HistogramCenter { get; private set; }

            public NumberBuilder HistogramStep { get; private set; }

            public ushort[] Histogram { get; private set; }

            /// <summary>
            /// Works on unscaled sums and divides by 1000 only when storing. Example: XSum 250000
            /// with Count 100 gives an average of 2500, stored as 2.5. A zero count gives an
            /// average of 0.
            /// </summary>
            public void CalcStatistics() {
                var average = this.Statistics.Count == 0 ? 0f : this.XSum.Float / this.Statistics.Count;
                var sigma = this.CalcSigma();
                this.Statistics.Cv = CalcVariation(average, sigma);
                this.Statistics.Uniformity = this.IsRealUniformity ? this.RealUniformity : this.CalcUniformity(average, sigma);
                this.Statistics.Average = average / 1000f;
                this.Statistics.Sigma = sigma / 1000f;
                this.Statistics.Histogram = this.CalcHistogram();
            }

            /// <summary>
            /// Sample standard deviation from the sums: sqrt((X2Sum - XSum² / n) / (n - 1)). Values
            /// 1, 2, 3, 4 give XSum 10, X2Sum 30, 30 - 25 = 5, then sqrt(5 / 3) ≈ 1.29. Counts of 0
            /// or 1, or a difference at or below MIN_SIGMA, give 0.
            /// </summary>
            private float CalcSigma() {
                if ( this.Statistics.Count <= 1 ) {
                    return 0f;
                }

                var variance = this.XSum.Float * this.XSum.Float / this.Statistics.Count;
                variance = this.X2Sum.Float - variance;
                if ( variance <= MIN_SIGMA ) {
                    return 0f;
                }

                return (float) Math.Sqrt(1f / (this.Statistics.Count - 1) * variance);
            }

            /// <summary>
            /// Coefficient of variation in percent; both inputs share the same unit, so the 1000
            /// scaling does not matter. An average below MIN_AVERAGE gives 0 instead of dividing by
            /// it.
            /// </summary>
            private static float CalcVariation(float average, float sigma) {
                if ( average < MIN_AVERAGE ) {
                    return 0f;
                }

                return sigma / average * 100f;
            }

            /// <summary>
            /// Estimates the percentage of birds within ±UniformityRange percent of the average,
            /// assuming a normal distribution. Example: range 10, average 2000, sigma 200 gives x =
            /// 1, a tail of about 0.1587 on each side, 1 - 0.3173 = 0.683, returned as 68. Sigma
            /// below MIN_SIGMA or x above 3 returns 100.
            /// </summary>
            private int CalcUniformity(float average, float sigma) {
                if ( sigma < MIN_SIGMA ) {
                    return 100;
                }

                var x = this.UniformityRange / 100f * average / sigma;
                if ( x > 3f ) {
                    return 100;
                }

                var integral = GaussIntegral(x, Gauss(x));
                integral *= 2f;
                integral = 1f - integral;
                return (int) (integral * 100f);
            }

            private static float Gauss(float x) => INV_SQRT_2_PI * (float) Math.Exp(-x * x / 2f);

            /// <summary>
            /// Multiplies the normal density at x by a polynomial in t to approximate the area
            /// under the standard normal curve beyond x; it expects x of zero or more, which
            /// CalcUniformity supplies.
            /// </summary>
            private static float GaussIntegral(float x, float gaussx) {
                var t = 1f / (1f + POLY_P * x);
                var sum = POLY_B1 * t;
                var power = t * t;
                sum += POLY_B2 * power;
                power *= t;
                sum += POLY_B3 * power;
                power *= t;
                sum += POLY_B4 * power;
                power *= t;
                sum += POLY_B5 * power;
                return gaussx * sum;
            }

            /// <summary>
            /// Maps bin index to count for all 39 bins; center and step are read as 32-bit integers
            /// and divided by 1000, so a center of 100000 becomes 100.0.
            /// </summary>
            private Syvilin.Bat.Common.Sample.Statistics.Histogram CalcHistogram() {
                var steps = this.Histogram
                    .Select((value, index) => new {value, index})
                    .ToDictionary(k => k.index, v => (int) v.value);

                return new Syvilin.Bat.Common.Sample.Statistics.Histogram {
                    Center = this.HistogramCenter.Int / 1000f,
                    StepsSize = this.HistogramStep.Int / 1000f,
                    StepsCount = HISTOGRAM_STEPS_COUNT,
                    Steps = steps
                };
            }

            /// <summary>
            /// Joins two 16-bit registers into one 32-bit value: Lsb fills bytes 0 and 1, Msb bytes
            /// 2 and 3. On a little-endian host Msb 0x0001 and Lsb 0x86A0 give Int 100000; Float
            /// reads the same bits as an IEEE single.
            /// </summary>
            internal class NumberBuilder {
                public ushort Lsb { private get; set; }

                public ushort Msb { private get; set; }

                public float Float => BitConverter.ToSingle(this.GetBytes(), 0);

                public int Int => BitConverter.ToInt32(this.GetBytes(), 0);

                private byte[] GetBytes() {
                    var lsb = BitConverter.GetBytes(this.Lsb);
                    var msb = BitConverter.GetBytes(this.Msb);
                    var bytes = new byte[4];
                    lsb.CopyTo(bytes, 0);
                    msb.CopyTo(bytes, 2);
                    return bytes;
                }
            }
        }
    }
}
