/*
 * Shared base for Modbus masters: every read and write goes through one lock, long reads are split
 * into chunks no larger than maximumPacketRegisters, and failures become a null or false result
 * instead of an exception. Connection-level failures also raise CommunicationCrashed so an owner
 * can rebuild the link; subclasses supply the NModbus master, a description for logs and how
 * settings are applied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using NLog;
using NModbus;
using Syvilin.Bat.Modbus.Common.Parameters;

namespace Syvilin.Bat.Modbus.Common
{
    public abstract class ModbusMaster : ICommunication
    {
        protected readonly static Logger logger = LogManager.GetCurrentClassLogger();

        private readonly int maximumPacketRegisters;

        /// <summary>
        /// Serializes all register traffic on Master; chunked reads re-enter it recursively on the
        /// same thread, which C# lock allows.
        /// </summary>
        private readonly object lockObj = new object();

        protected ModbusMaster(IModbusMaster master, int maximumPacketRegisters)
        {
            Master = master;
            this.maximumPacketRegisters = maximumPacketRegisters;
        }

        public event EventHandler CommunicationCrashed;

        protected IModbusMaster Master { get; set; }

        public abstract string SourceInfo();

        public abstract void SetCommunicationParameters(CommunicationParameters communicationParams);

        /// <summary>
        /// Returns the registers in order, or null on any failure.
        /// </summary>
        public IEnumerable<ushort> ReadHoldingRegisters(byte address, ushort from, ushort count)
        {
            try
            {
                LogAction(ACTION_READ, address, from, count, "getting LOCK");
                var result = new List<ushort>();
                // Reads larger than the limit are split recursively: with a limit of 100, reading
                // 250 from 10 reads 100 at 10, then 100 at 110 and 50 at 210.
                var overFlowCount = count > maximumPacketRegisters;
                lock (lockObj)
                {
                    if (overFlowCount)
                    {
                        LogAction(ACTION_READ, address, from, maximumPacketRegisters, "LOCK GET (MultiRead)");
                        result.AddRange(Master.ReadHoldingRegisters(address, from, (ushort) maximumPacketRegisters));
                        result.AddRange(this.ReadHoldingRegisters(address,
                            (ushort) (@from + maximumPacketRegisters), (ushort) (count - maximumPacketRegisters)));
                    }
                    else
                    {
                        LogAction(ACTION_READ, address, from, count, "LOCK GET");
                        result.AddRange(Master.ReadHoldingRegisters(address, from, count));
                    }
                }

                LogAction(ACTION_READ, address, from, count, "DATA READ, LOCK RELEASED");
                return result;
            }
            catch (Exception e)
            {
                LogNothing(ACTION_READ, address, e);
                // Only these exception types count as a broken link; others, such as a timeout,
                // are logged and return null without raising the event.
                if (e is InvalidOperationException || e is SocketException || e is SlaveException)
                {
                    InvokeClientCrashed();
                }

                return null;
            }
        }

        /// <summary>
        /// Sends all values in one WriteMultipleRegisters request without splitting, returning true
        /// on success and false on any failure.
        /// </summary>
        public bool WriteHoldingRegisters(byte address, ushort to, IEnumerable<ushort> value)
        {
            try
            {
                var data = value.ToArray();
                LogAction(ACTION_WRITE, address, to, data.Count(), "getting LOCK");
                lock (lockObj)
                {
                    LogAction(ACTION_WRITE, address, to, data.Count(), "LOCK GET");
                    Master.WriteMultipleRegisters(address, to, data);
                }

                LogAction(ACTION_WRITE, address, to, data.Count(), "DATA WRITEN, LOCK RELEASED");
                return true;
            }
            catch (Exception e)
            {
                // IOException is treated as a soft failure: logged briefly, with no crash event.
                if (e is IOException)
                {
                    logger.Debug($"Cannot write on slave address: '{address}' to register: '{to}', due to: {e.Message}");
                    return false;
                }

                LogNothing(ACTION_WRITE, address, e);
                if (e is InvalidOperationException || e is SocketException || e is SlaveException)
                {
                    InvokeClientCrashed();
                }

                return false;
            }
        }

        private void LogNothing(string rw, byte address, Exception e)
        {
            string info = SourceInfo();
            logger.Debug(e, $"{info} {rw}HoldingRegisters NOTHING on slave address {address}");
        }

        /// <summary>
        /// Logs the inclusive register range: from 10 with count 5 prints to: 14.
        /// </summary>
        private void LogAction(string rw, byte address, ushort from, int count, string action)
        {
            string info = SourceInfo();
            logger.Debug(
                $"PORT: {info} {rw}HoldingRegisters on slave address {address} (REG from: {from}, to: {count + from - 1})- {action}");
        }

        /// <summary>
        /// Raised on the calling thread after the lock is released, since the catch blocks lie
        /// outside the lock.
        /// </summary>
        private void InvokeClientCrashed()
        {
            CommunicationCrashed?.Invoke(this, new EventArgs());
        }

        private const string ACTION_READ = "Read";

        private const string ACTION_WRITE = "Write";
    }
}
