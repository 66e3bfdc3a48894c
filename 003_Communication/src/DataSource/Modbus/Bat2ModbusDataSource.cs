/*
 * Drives one scale at a given Modbus address through a process queue that may also carry requests
 * for other addresses. Command methods and periodic timers only enqueue requests, and the handlers
 * registered on the queue do the register reads and writes through registerDecoder when the queue
 * dispatches them. Command results come back through ResponseRead, while weights, today's
 * statistics and all stored statistics go out as samples through DataRead. Activate starts three
 * timers, Deactivate stops them and command handling, and Dispose also removes the read handlers.
 * lastRead filters out weights already delivered, and communicationOk turns read results into
 * CommunicationOkStatusChanged events only when the state flips.
 */
using Communication.Connectivity.Modbus;
using Communication.Connectivity.Modbus.LineRequest;
using NLog;
using Settings.DeviceSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.Timer;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Sample.Base;
using Syvilin.Bat.Common.Sample.Statistics;
using Syvilin.Bat.Common.Sample.Weight;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat.Modbus.Bat2Scale.Registers;
using Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums;
using Syvilin.Bat.Modbus.Bat2Scale.Registers.Types;
using Syvilin.Mqueue;

namespace Communication.DataSource.Modbus
{
    public sealed class Bat2ModbusDataSource : DataSource, IModbusDataSource
    {
        /// <summary>
        /// First delay for the samples and today's statistics timers, 10 s after Activate; the
        /// following intervals come from the two fields below.
        /// </summary>
        readonly TimeSpan firstShortTimerMs = TimeSpan.FromSeconds(10);
        readonly TimeSpan readStatsTimerMs = TimeSpan.FromMinutes(15);
        readonly TimeSpan readSamplesTimerMs = TimeSpan.FromMinutes(1);
        readonly IBat2ModbusRegisterRw registerDecoder;
        readonly IProcessQueue queue;
        readonly Guid terminalId;

        /// <summary>
        /// Starts true, so the first CommunicationOkStatusChanged event can only report a failure.
        /// </summary>
        bool communicationOk = true;
        /// <summary>
        /// Weights stamped at or before this instant are discarded by IsNewWeight; null lets every
        /// weight through.
        /// </summary>
        DateTimeOffset? lastRead;
        readonly TimeSpan firstShortReadAllStatsTimerMs = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Time of day for the recurring read of all statistics, 02:00, used by
        /// GetTimeSpanForNextReadingOfAllStatistics.
        /// </summary>
        readonly TimeSpan timeForReadingAllStatistics = new TimeSpan(hours: 2, minutes: 0, seconds: 0);
        readonly Func<ITimer> timerFactory;
        /// <summary>
        /// One running timer per request type, so Activate cannot start a second timer for a type
        /// that already has one.
        /// </summary>
        readonly Dictionary<Type, ITimer> repeatableRequests;
        readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The Id is built from the address and the port name. Read and command handlers are
        /// registered on the queue right here, so commands are served before Activate, but periodic
        /// reads begin only when Activate starts the timers.
        /// </summary>
        public Bat2ModbusDataSource(IBat2ModbusRegisterRw registerDecoder, IProcessQueue queue, byte address, Guid terminalId, string connectionPortName, DateTimeOffset? lastRead, Func<ITimer> timerFactory = null)
            : base(DataSourceExtensions.FormatIdOfDataSource(address, connectionPortName), DeviceType.Scale)
        {
            this.registerDecoder = registerDecoder;
            this.queue = queue;
            Address = address;
            this.terminalId = terminalId;
            SetLastRead(lastRead);
            this.timerFactory = timerFactory;
            if (timerFactory == null)
            {
                this.timerFactory = TimerAdapter.Factory;
            }
            repeatableRequests = new Dictionary<Type, ITimer>();
            queue.AddProcessing<ModbusReadSamplesRequest>(ProcessRequest);
            queue.AddProcessing<ModbusReadStatisticsRequest>(ProcessRequest);
            queue.AddProcessing<ModbusReadAllStatisticsRequest>(ProcessRequest);
            queue.AddProcessing<ModbusDeviceRequest>(ProcessDeviceRequest);
        }

        void SetLastRead(DateTimeOffset? date)
        {
            if (!date.HasValue)
                return;
            // Rounds the stored time to second 1 of its minute, dropping seconds and milliseconds,
            // and moves it one minute on. Example: 10:15:42.300 becomes 10:15:01 and then
            // 10:16:01, so weights stamped up to 10:16:01 are treated as already read.
            lastRead = new DateTimeOffset(date.Value.Year, date.Value.Month, date.Value.Day, date.Value.Hour, date.Value.Minute, 1, date.Value.Offset).AddMinutes(1);
        }

        public byte Address { get; }

        public event EventHandler<ModbusResponse> ResponseRead;

        #region COMMANDS INTERFACE

        public void GetVersion()
        {
            CreateRequest(Bat2RequestMethod.Get, Bat2Request.Version, Priority.High);
        }

        public void GetScaleName()
        {
            CreateRequest(Bat2RequestMethod.Get, Bat2Request.ScaleName, Priority.High);
        }

        public void SetScaleName(string name)
        {
            CreateRequest(Bat2RequestMethod.Set, Bat2Request.ScaleName, Priority.High, new List<object> { name });
        }

        public void GetConfiguration()
        {
            CreateRequest(Bat2RequestMethod.Get, Bat2Request.Configuration, Priority.High);
        }

        public void GetSavingParameters()
        {
            CreateRequest(Bat2RequestMethod.Get, Bat2Request.SavingParameters, Priority.Medium);
        }

        public void SetSavingParameters(SavingParameters parameters)
        {
            CreateRequest(Bat2RequestMethod.Set, Bat2Request.SavingParameters, Priority.Medium, new List<object> { parameters });
        }

        public void GetFlock(byte flockNumber)
        {
            CreateRequest(Bat2RequestMethod.Get, Bat2Request.Flock, Priority.Medium, new List<object> { flockNumber });
        }

        public void SetFlock(Flock flock)
        {
            CreateRequest(Bat2RequestMethod.Set, Bat2Request.Flock, Priority.Medium, new List<object> { flock });
        }

        public void StartWeighing(Flock flock, WeighingParameters parameters)
        {
            CreateRequest(Bat2RequestMethod.Set, Bat2Request.StartWeighing, Priority.Medium, new List<object> { flock, parameters });
        }

        public void StopWeighing()
        {
            CreateRequest(Bat2RequestMethod.Set, Bat2Request.StopWeighing, Priority.Medium);
        }

        public void PauseWeighing(bool pause)
        {
            CreateRequest(Bat2RequestMethod.Set, Bat2Request.PauseWeighing, Priority.Medium, new List<object> { pause });
        }

        public void GetWeighingStatus()
        {
            CreateRequest(Bat2RequestMethod.Get, Bat2Request.WeighingStatus, Priority.Medium);
        }

        public void GetWeighingParameters()
        {
            CreateRequest(Bat2RequestMethod.Get, Bat2Request.WeighingParameters, Priority.Medium);
        }

        /// <summary>
        /// Command methods do no I/O themselves: they only queue a ModbusDeviceRequest for this
        /// address. ProcessDeviceRequest performs it later, and any result arrives through
        /// ResponseRead. Version, name and configuration use High priority, the other commands
        /// Medium, and the timer reads Low.
        /// </summary>
        void CreateRequest(Bat2RequestMethod method, Bat2Request requestType, Priority priority = Priority.Medium, IEnumerable<object> parameters = null)
        {
            ModbusDeviceRequest request = new ModbusDeviceRequest(parameters)
            {
                Address = Address,
                Method = method,
                Type = requestType
            };

            queue.Enqueue(request, priority);
        }

        #endregion

        #region REQUESTS

        bool ProcessRequest(ModbusRequest request)
        {
            try
            {
                // A request for another address is left untouched and reported as true, so this
                // handler performs nothing for other scales.
                if (request.Address != Address)
                    return true;

                if (request is ModbusReadSamplesRequest)
                    return ReadWeights();
                if (request is ModbusReadStatisticsRequest)
                    return ReadTodayStatistics();
                if (request is ModbusReadAllStatisticsRequest)
                    return ReadAllStatistics();

                // A request of another ModbusRequest subtype gets no action and is reported as
                // true.
                return true;
            }
            catch (Exception e)
            {
                logger.Warn(e, "Perform of modbus request failed! Device: " + Id);
                // Any exception during a read is logged and reported as false, like a read that
                // returns false.
                return false;
            }
        }

        bool ProcessDeviceRequest(ModbusDeviceRequest request)
        {
            try
            {
                if (request.Address != Address)
                    return true;

                // A Type that no case matches leaves response null, so no event is raised for it.
                object response = null;
                switch (request.Type)
                {
                    case Bat2Request.Version:
                        response = RequestVersion(request.Method);
                        break;
                    case Bat2Request.ScaleName:
                        response = RequestScaleName(request.Method, request.Parameters);
                        break;
                    case Bat2Request.Configuration:
                        response = RequestConfiguration(request.Method);
                        break;
                    case Bat2Request.SavingParameters:
                        response = RequestSavingParameters(request.Method, request.Parameters);
                        break;
                    case Bat2Request.Flock:
                        response = RequestFlock(request.Method, request.Parameters);
                        break;
                    case Bat2Request.StartWeighing:
                        response = RequestStartWeighing(request.Method, request.Parameters);
                        break;
                    case Bat2Request.StopWeighing:
                        response = RequestStopWeighing(request.Method);
                        break;
                    case Bat2Request.PauseWeighing:
                        response = RequestPauseWeighing(request.Method, request.Parameters);
                        break;
                    case Bat2Request.WeighingStatus:
                        response = RequestWeighingStatus(request.Method);
                        break;
                    case Bat2Request.WeighingParameters:
                        response = RequestWeighingParameters(request.Method);
                        break;
                }
                // Set commands return null and raise no event. Failures that are only logged also
                // give null and still end with true; only thrown exceptions, such as invalid
                // parameters, give false.
                InvokeResponseRead(request.Type, response);
                return true;
            }
            catch (Exception e)
            {
                logger.Warn(e, "Perform of modbus DEVICE request failed! Device: " + Id);
                return false;
            }
        }

        object RequestVersion(Bat2RequestMethod method)
        {
            switch (method)
            {
                case Bat2RequestMethod.Get:
                    return registerDecoder.Version;
                default:
                    return null;
            }
        }

        object RequestScaleName(Bat2RequestMethod method, IEnumerable<object> parameters)
        {
            switch (method)
            {
                case Bat2RequestMethod.Get:
                    // If reading the device name fails, the empty string is returned, and because
                    // it is not null, ResponseRead still fires with an empty name.
                    string deviceName = string.Empty;
                    if (registerDecoder.ReadDeviceName())
                    {
                        deviceName = registerDecoder.ScaleName;
                    }
                    return deviceName;
                case Bat2RequestMethod.Set:
                    string newName = parameters.FirstOrDefault() as string;
                    // A missing, non-string or empty name throws, and ProcessDeviceRequest logs it
                    // and returns false.
                    if (string.IsNullOrEmpty(newName))
                        throw new ArgumentException("Write device name. Invalid parameter name");
                    registerDecoder.WriteDeviceName(newName);
                    return null;
            }
            return null;
        }

        object RequestConfiguration(Bat2RequestMethod method)
        {
            switch (method)
            {
                case Bat2RequestMethod.Get:
                    if (registerDecoder.ReadConfig())
                    {
                        return registerDecoder.Configuration;
                    }
                    return null;
                default:
                    return null;
            }
        }

        object RequestSavingParameters(Bat2RequestMethod method, IEnumerable<object> parameters)
        {
            switch (method)
            {
                case Bat2RequestMethod.Get:
                    return registerDecoder.ReadSavingParameters();
                case Bat2RequestMethod.Set:
                    SavingParameters savingParameters = parameters.FirstOrDefault() as SavingParameters;
                    if (savingParameters == null)
                        throw new ArgumentException("Write saving parameters. Invalid parameter.");
                    registerDecoder.WriteSavingParameters(savingParameters);
                    return null;
            }
            return null;
        }

        object RequestFlock(Bat2RequestMethod method, IEnumerable<object> parameters)
        {
            switch (method)
            {
                case Bat2RequestMethod.Get:
                    byte number;
                    var numberObj = parameters.FirstOrDefault();
                    // The parameter must be a boxed byte; a boxed int with the same value fails
                    // this test and throws. GetFlock always passes a byte.
                    if (numberObj is byte)
                        number = (byte)numberObj;
                    else
                        throw new ArgumentException("Get flock. Invalid flock number.");

                    // The flock is taken from GetFlocks() at the requested number only after
                    // ReadFlock succeeds; otherwise null is returned and no event fires.
                    return registerDecoder.ReadFlock(number) ? registerDecoder.GetFlocks()[number] : null;

                case Bat2RequestMethod.Set:
                    Flock flock = parameters.FirstOrDefault() as Flock;
                    if (flock == null)
                        throw new ArgumentException("Write flock. Invalid parameter.");
                    registerDecoder.WriteFlock(flock);
                    return null;
            }
            return null;
        }

        object RequestStartWeighing(Bat2RequestMethod method, IEnumerable<object> parameters)
        {
            switch (method)
            {
                case Bat2RequestMethod.Set:
                    // Parameters must be exactly flock then weighing parameters, in the order
                    // StartWeighing builds them.
                    if (parameters.Count() != 2)
                        throw new ArgumentException("Start weighing. Invalid parameters count. Device: " + Id);

                    Flock flock = parameters.ElementAt(0) as Flock;
                    if (flock == null)
                        throw new ArgumentException("Start weighing. Invalid parameter flock. Device: " + Id);

                    WeighingParameters weighingParams = parameters.ElementAt(1) as WeighingParameters;
                    if (weighingParams == null)
                        throw new ArgumentException("Start weighing. Invalid weighing parameters. Device: " + Id);

                    // The scale clock is set before the weighing parameters are written. Because
                    // || short-circuits, Start is not called when writing the parameters fails,
                    // and either failure is only logged.
                    WriteCurrentDateTimeToScale();
                    if (!registerDecoder.WriteWeighingParams(flock, weighingParams) || !registerDecoder.Start())
                    {
                        logger.Info("Start weighing FAILED! Device: " + Id);
                    }
                    return null;
            }
            return null;
        }

        object RequestStopWeighing(Bat2RequestMethod method)
        {
            switch (method)
            {
                case Bat2RequestMethod.Set:
                    if (!registerDecoder.Stop())
                    {
                        logger.Info("Stop weighing FAILED! Device: " + Id);
                    }
                    return null;
            }
            return null;
        }

        object RequestPauseWeighing(Bat2RequestMethod method, IEnumerable<object> parameters)
        {
            switch (method)
            {
                case Bat2RequestMethod.Set:
                    bool pause;
                    var pauseObj = parameters.FirstOrDefault();
                    // Only a boxed bool is accepted: true pauses weighing and false unpauses it.
                    if (pauseObj is bool)
                        pause = (bool)pauseObj;
                    else
                        throw new ArgumentException("Pause weighing. Invalid parameter pause. Device: " + Id);

                    if (pause)
                    {
                        if (!registerDecoder.Pause())
                        {
                            logger.Info("Pause weighing FAILED! Device: " + Id);
                        }
                    }
                    else
                    {
                        if (!registerDecoder.Unpause())
                        {
                            logger.Info("Unpause weighing FAILED! Device: " + Id);
                        }
                    }
                    break;
            }

            return null;
        }

        object RequestWeighingStatus(Bat2RequestMethod method)
        {
            switch (method)
            {
                case Bat2RequestMethod.Get:
                    return registerDecoder.GetWeighingStatus();
                default:
                    return null;
            }
        }

        object RequestWeighingParameters(Bat2RequestMethod method)
        {
            switch (method)
            {
                case Bat2RequestMethod.Get:
                    return registerDecoder.ReadWeighingParameters();
                default:
                    return null;
            }
        }

        void InvokeResponseRead(Bat2Request request, object data)
        {
            // Null stands for "nothing to report", covering Set commands and reads that failed.
            if (data == null)
                return;

            ResponseRead?.Invoke(this, new ModbusResponse(request, data));
        }

        #endregion

        #region PROCESSING

        void WriteCurrentDateTimeToScale()
        {
            // Sends local time to the minute; seconds are not written to the scale.
            DateTime now = DateTime.Now;
            registerDecoder.WriteDateTime((ushort)now.Day, (ushort)now.Month, (ushort)now.Year, (ushort)now.Hour, (ushort)now.Minute);
        }

        bool ReadTodayStatistics()
        {
            // A failed configuration read returns false without changing communicationOk; only a
            // failed statistics read marks communication as lost.
            if (!registerDecoder.ReadConfig())
            {
                logger.Info("Read scale configuration FAILED for: " + Id);
                return false;
            }
            if (!registerDecoder.ReadTodayStatistics())
            {
                OnCommunicationOkStatusChanged(false);
                return false;
            }
            OnCommunicationOkStatusChanged(true);
            StatisticSample sample = registerDecoder.Statistics;
            // The unit comes from the configuration read just above, so statistics carry the
            // scale's current unit setting.
            sample.Unit = ConvertUnits(registerDecoder.Configuration.WeightUnit);
            InvokeDataRead(sample);
            return true;
        }

        void InvokeDataRead(StatisticSample sample)
        {
            if (sample == null)
                return;

            sample.SensorUid = Id;
            sample.ScaleNumber = Address;
            // PhoneNumber is derived from the Id set on the line above together with terminalId,
            // so these two assignments must stay in this order.
            sample.PhoneNumber = DataSourceExtensions.CreateTerminalUid(sample.SensorUid, terminalId);
            DataRead(sample);
        }

        bool ReadAllStatistics()
        {
            logger.Info("Read all statistics START for: " + Id);

            if (!registerDecoder.ReadConfig())
            {
                logger.Info("Read scale configuration FAILED for: " + Id);
                return false;
            }

            var statistics = registerDecoder.ReadAllStatistics();
            // Null means the read failed, while an empty collection means the scale answered but
            // holds no statistics, which counts as success.
            if (statistics == null)
            {
                OnCommunicationOkStatusChanged(false);
                logger.Info("Read all statistics FAILED for: " + Id);
                return false;
            }
            OnCommunicationOkStatusChanged(true);
            if (!statistics.Any())
            {
                logger.Info("Read all statistics FINISHED for: " + Id + ", NO STATISTICS at scale!");
                return true;
            }
            WeightUnits unit = ConvertUnits(registerDecoder.Configuration.WeightUnit);

            // The weighing info is sent before the statistics, and its Start is the first
            // statistic's TimeStamp. The collection is non-empty at this point, so FirstOrDefault
            // returns a sample here.
            SendWeighingInfo(statistics.FirstOrDefault(), unit);
            foreach (var stat in statistics)
            {
                stat.Unit = unit;
                InvokeDataRead(stat);
            }

            logger.Info("Read all statistics FINISHED for: " + Id);
            return true;
        }

        /// <summary>
        /// The scale's unit (033 reads the weights in kg or lb); any other falls back to grams.
        /// </summary>
        static WeightUnits ConvertUnits(WeightUnit model)
        {
            switch (model)
            {
                case WeightUnit.Kg:
                    return WeightUnits.Kilograms;
                case WeightUnit.Lb:
                    return WeightUnits.Pounds;
                default:
                    return WeightUnits.Grams;
            }
        }

        void SendWeighingInfo(StatisticSample sample, WeightUnits unit)
        {
            // TimeStamp is the moment of sending, while Start carries the first statistic's time.
            WeighingInfoSample info = new WeighingInfoSample { Start = sample.TimeStamp };
            info.SensorUid = Id;
            info.TimeStamp = DateTimeOffset.Now;
            info.Unit = unit;

            DataRead(info);
        }

        bool ReadWeights()
        {
            // A failed read marks communication lost and delivers nothing; lastRead stays
            // unchanged.
            if (!registerDecoder.ReadLastBirdWeights())
            {
                OnCommunicationOkStatusChanged(false);
                return false;
            }
            OnCommunicationOkStatusChanged(true);
            // newest starts at lastRead, so with no new weights lastRead is only truncated to its
            // minute. Example: a newest weight at 10:20:37.250 sets lastRead to 10:20:00.000.
            var newest = lastRead;
            foreach (var weight in registerDecoder.BirdWeights)
            {
                weight.SensorUid = Id;
                // Weights at or before lastRead are dropped as already delivered.
                if (IsNewWeight(weight))
                {
                    DataRead(weight);
                    if (!newest.HasValue || weight.TimeStamp > newest)
                        newest = weight.TimeStamp;
                }
                else
                {
                    logger.Debug(string.Format("Discard old sample : {0}", weight));
                }
            }
            // lastRead advances to the start of the newest weight's minute: the scale stamps weights to the
            // minute (033 adds a decreasing millisecond count), so later weights of that minute still pass.
            if (newest.HasValue)
                lastRead = newest.Value.AddTicks(-(newest.Value.Ticks % TimeSpan.TicksPerMinute));
            return true;
        }

        bool IsNewWeight(BirdWeight weight)
        {
            if (lastRead.HasValue)
                return lastRead < weight.TimeStamp;

            return true;
        }

        public static bool IsConnected(IBat2ModbusRegisterRw registerDecoder)
        {
            // Because && short-circuits, VersionValid is checked only after a successful
            // configuration read.
            return registerDecoder.ReadConfig() && registerDecoder.VersionValid;
        }

        #endregion

        #region INTERFACE

        public event EventHandler<bool> CommunicationOkStatusChanged;

        #endregion

        #region CONTROL

        public void Activate()
        {
            // A scale activated again after Deactivate takes commands again.
            queue.RemoveProcessing<ModbusDeviceRequest>(ProcessDeviceRequest);
            queue.AddProcessing<ModbusDeviceRequest>(ProcessDeviceRequest);
            CreateRepeatableRequest<ModbusReadSamplesRequest>(
                firstInterval: firstShortTimerMs,
                getCommonInterval: () => readSamplesTimerMs,
                priority: Priority.Low
            );

            CreateRepeatableRequest<ModbusReadStatisticsRequest>(
                firstInterval: firstShortTimerMs,
                getCommonInterval: () => readStatsTimerMs,
                priority: Priority.Low
            );

            CreateRepeatableRequest<ModbusReadAllStatisticsRequest>(
                firstInterval: firstShortReadAllStatsTimerMs,
                getCommonInterval: GetTimeSpanForNextReadingOfAllStatistics,
                priority: Priority.Low
            );
        }

        /// <summary>
        /// Time left until 02:00 tomorrow. Example: at 15:30 today, tomorrow 00:00 plus 2 h is
        /// 02:00, which gives an interval of 10 h 30 min.
        /// </summary>
        TimeSpan GetTimeSpanForNextReadingOfAllStatistics() => DateTimeOffset.Now.Date.AddDays(1) + timeForReadingAllStatistics - DateTimeOffset.Now;

        private void CreateRepeatableRequest<T>(TimeSpan firstInterval, Func<TimeSpan> getCommonInterval, Priority priority) where T : ModbusRequest, new()
        {
            // A type that already has a timer is skipped, so Activate called twice keeps the first
            // timer and its schedule.
            if (repeatableRequests.ContainsKey(typeof(T)))
                return;

            var timer = timerFactory();
            // Each tick first sets the next interval and then queues a fresh request for this
            // address. The first period is firstInterval, and every later one comes from
            // getCommonInterval: 1 min for samples, 15 min for today's statistics, and the time
            // left until 02:00 for all statistics.
            timer.Elapsed += delegate
            {
                timer.Interval = getCommonInterval().TotalMilliseconds;
                queue.Enqueue(new T { Address = Address }, priority);
            };
            timer.AutoReset = true;
            timer.Interval = firstInterval.TotalMilliseconds;
            timer.Start();

            repeatableRequests.Add(typeof(T), timer);
        }

        public void Deactivate()
        {
            // Timers are stopped and dropped from repeatableRequests, so a later Activate starts
            // fresh ones with the short first delays. The read handlers stay registered, so read
            // requests already queued are still performed.
            StopRepeatableRequest<ModbusReadSamplesRequest>();
            StopRepeatableRequest<ModbusReadStatisticsRequest>();
            StopRepeatableRequest<ModbusReadAllStatisticsRequest>();
            queue.RemoveProcessing<ModbusDeviceRequest>(ProcessDeviceRequest);
        }

        void StopRepeatableRequest<T>() where T : ModbusRequest
        {
            var type = typeof(T);
            if (!repeatableRequests.ContainsKey(type))
                return;
            // The timer is stopped before it is removed, so no further ticks queue requests for
            // this type.
            repeatableRequests[type].Stop();
            repeatableRequests.Remove(type);
        }

        /// <summary>
        /// Deactivates the scale and takes its read handlers off the queue, so a data source made again for the
        /// address (the gateway connected again) is the only one that reads it.
        /// </summary>
        public void Dispose()
        {
            Deactivate();
            queue.RemoveProcessing<ModbusReadSamplesRequest>(ProcessRequest);
            queue.RemoveProcessing<ModbusReadStatisticsRequest>(ProcessRequest);
            queue.RemoveProcessing<ModbusReadAllStatisticsRequest>(ProcessRequest);
        }

        void OnCommunicationOkStatusChanged(bool e)
        {
            // Only changes are reported; repeated successes or failures raise nothing.
            if (communicationOk == e)
                return;

            logger.Debug($"OnCommunicationOkStatusChanged: {e} for: '{Id}'");
            // Handlers run while communicationOk still holds the previous value, because the field
            // is updated after the invoke.
            CommunicationOkStatusChanged?.Invoke(this, e);
            communicationOk = e;
        }

        #endregion
    }
}
