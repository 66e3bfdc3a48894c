/*
 * Gives each scale address its own register reader/writer over one shared Ethernet Modbus master,
 * built by a factory that binds the address into read and write delegates. The constructor creates
 * the master, builds the factory from it, then re-raises the master's crash event with this object
 * as sender.
 */
using System;
using System.Linq;
using Syvilin.Bat.Modbus.Bat2Scale.Registers;
using Syvilin.Bat.Modbus.Common;
using Syvilin.Bat.Modbus.Common.Connectivity;
using Syvilin.Bat.Modbus.Common.Parameters;

namespace Syvilin.Bat.Modbus.Bat2Scale
{
    public class Bat2ModbusMaster : ICommunication
    {
        private const int MAX_ASCII_REGS = 61;
        private Func<byte, IBat2ModbusRegisterRw> rwFactory;
        private readonly ModbusMaster master;

        public event EventHandler CommunicationCrashed;

        public Bat2ModbusMaster(IEthernet sourceDevice, CommunicationParameters parameters)
        {
            master = new ModbusEthernetMaster(sourceDevice, parameters, MAX_ASCII_REGS);

            InitRwFactory(master);

            master.CommunicationCrashed += Master_MasterCrashed;
        }

        public bool IsScaleConnected(byte address, ref IBat2ModbusRegisterRw scale)
        {
            scale = rwFactory.Invoke(address);
            // VersionValid is checked only when ReadConfig succeeds; on any failure the ref is set
            // to null, so callers get a usable scale only with true.
            if (scale.ReadConfig() && scale.VersionValid)
            {
                return true;
            }

            scale = null;
            return false;
        }

        public void SetCommunicationParameters(CommunicationParameters communicationParams)
        {
            master.SetCommunicationParameters(communicationParams);
        }

        private void Master_MasterCrashed(object sender, EventArgs e)
        {
            CommunicationCrashed?.Invoke(this, e);
        }

        private void InitRwFactory(ModbusMaster master)
        {
            // Every invocation creates a fresh register object whose delegates pass the captured
            // address to the shared master.
            rwFactory = address => new Bat2ModbusRegisterRw(
                (from, count) => master.ReadHoldingRegisters(address, from, count),
                (from, regs) => master.WriteHoldingRegisters(address, from, regs.ToArray()));
        }
    }
}
